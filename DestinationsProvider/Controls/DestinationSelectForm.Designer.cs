namespace DestinationsProvider.Controls
{
    partial class DestinationSelectForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DestinationSelectForm));
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.warningStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.confirmedStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.warningStatusLabel,
            this.confirmedStatusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(3, 205);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(289, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 0;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // warningStatusLabel
            // 
            this.warningStatusLabel.ForeColor = System.Drawing.Color.Red;
            this.warningStatusLabel.Image = global::DestinationsProvider.Properties.Resources.warning_16;
            this.warningStatusLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.warningStatusLabel.Margin = new System.Windows.Forms.Padding(3, 3, 0, 2);
            this.warningStatusLabel.Name = "warningStatusLabel";
            this.warningStatusLabel.Size = new System.Drawing.Size(185, 17);
            this.warningStatusLabel.Spring = true;
            this.warningStatusLabel.Text = "toolStripStatusLabel1";
            this.warningStatusLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.warningStatusLabel.Visible = false;
            // 
            // confirmedStatusLabel
            // 
            this.confirmedStatusLabel.Image = global::DestinationsProvider.Properties.Resources.confirm_16;
            this.confirmedStatusLabel.Name = "confirmedStatusLabel";
            this.confirmedStatusLabel.Size = new System.Drawing.Size(55, 17);
            this.confirmedStatusLabel.Text = "All set";
            this.confirmedStatusLabel.Visible = false;
            // 
            // mainPanel
            // 
            this.mainPanel.AutoSize = true;
            this.mainPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(3, 3);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(289, 202);
            this.mainPanel.TabIndex = 1;
            // 
            // DestinationSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(295, 230);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.statusStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(240, 38);
            this.Name = "DestinationSelectForm";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add destinations";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DestinationSelectFormFormClosed);
            this.Load += new System.EventHandler(this.DestinationSelectFormLoad);
            this.Shown += new System.EventHandler(this.DestinationSelectFormShown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DestinationSelectFormKeyUp);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.ToolStripStatusLabel confirmedStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel warningStatusLabel;
    }
}
