namespace DestinationsProvider.Controls
{
    partial class DestinationListControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.destinationsPanel = new global::System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // destinationsPanel
            // 
            this.destinationsPanel.AutoSize = true;
            this.destinationsPanel.AutoSizeMode = global::System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.destinationsPanel.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.destinationsPanel.FlowDirection = global::System.Windows.Forms.FlowDirection.TopDown;
            this.destinationsPanel.Location = new global::System.Drawing.Point(0, 0);
            this.destinationsPanel.Name = "destinationsPanel";
            this.destinationsPanel.Size = new global::System.Drawing.Size(427, 109);
            this.destinationsPanel.TabIndex = 0;
            this.destinationsPanel.WrapContents = false;
            this.destinationsPanel.SizeChanged += new System.EventHandler(this.destinationsPanel_SizeChanged);
            // 
            // DestinationListControl
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.destinationsPanel);
            this.Name = "DestinationListControl";
            this.Size = new global::System.Drawing.Size(427, 109);
            this.Load += new System.EventHandler(this.DestinationListControlLoad);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private global::System.Windows.Forms.FlowLayoutPanel destinationsPanel;
    }
}
