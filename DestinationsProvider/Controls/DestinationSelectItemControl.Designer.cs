namespace DestinationsProvider.Controls
{
    partial class DestinationSelectItemControl
    {
        /// <summary> 
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.topLabel = new System.Windows.Forms.Label();
            this.leftLabel = new System.Windows.Forms.Label();
            this.bottomLabel = new System.Windows.Forms.Label();
            this.rightLabel = new System.Windows.Forms.Label();
            this.destinationMetaControl = new DestinationsProvider.Controls.DestinationMetaControl();
            this.SuspendLayout();
            // 
            // topLabel
            // 
            this.topLabel.BackColor = System.Drawing.SystemColors.Control;
            this.topLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topLabel.Location = new System.Drawing.Point(0, 0);
            this.topLabel.Name = "topLabel";
            this.topLabel.Size = new System.Drawing.Size(158, 1);
            this.topLabel.TabIndex = 1;
            // 
            // leftLabel
            // 
            this.leftLabel.BackColor = System.Drawing.SystemColors.Control;
            this.leftLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.leftLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.leftLabel.Location = new System.Drawing.Point(0, 1);
            this.leftLabel.Name = "leftLabel";
            this.leftLabel.Size = new System.Drawing.Size(1, 50);
            this.leftLabel.TabIndex = 2;
            // 
            // bottomLabel
            // 
            this.bottomLabel.BackColor = System.Drawing.SystemColors.Control;
            this.bottomLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomLabel.Location = new System.Drawing.Point(1, 50);
            this.bottomLabel.Name = "bottomLabel";
            this.bottomLabel.Size = new System.Drawing.Size(157, 1);
            this.bottomLabel.TabIndex = 3;
            // 
            // rightLabel
            // 
            this.rightLabel.BackColor = System.Drawing.SystemColors.Control;
            this.rightLabel.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightLabel.Location = new System.Drawing.Point(157, 1);
            this.rightLabel.Name = "rightLabel";
            this.rightLabel.Size = new System.Drawing.Size(1, 49);
            this.rightLabel.TabIndex = 4;
            // 
            // destinationMetaControl
            // 
            this.destinationMetaControl.AutoSize = true;
            this.destinationMetaControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.destinationMetaControl.BackColor = System.Drawing.Color.Transparent;
            this.destinationMetaControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.destinationMetaControl.DestinationMeta = null;
            this.destinationMetaControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.destinationMetaControl.Location = new System.Drawing.Point(1, 1);
            this.destinationMetaControl.Name = "destinationMetaControl";
            this.destinationMetaControl.Size = new System.Drawing.Size(156, 49);
            this.destinationMetaControl.TabIndex = 0;
            this.destinationMetaControl.MainPanelMouseEnter += new System.EventHandler<System.EventArgs>(this.DestinationSelectItemControlMouseEnter);
            this.destinationMetaControl.Click += new System.EventHandler(this.DestinationMetaControlClick);
            // 
            // DestinationSelectItemControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.destinationMetaControl);
            this.Controls.Add(this.rightLabel);
            this.Controls.Add(this.bottomLabel);
            this.Controls.Add(this.leftLabel);
            this.Controls.Add(this.topLabel);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Name = "DestinationSelectItemControl";
            this.Size = new System.Drawing.Size(158, 51);
            this.Load += new System.EventHandler(this.DestinationSelectItemControlLoad);
            this.Click += new System.EventHandler(this.DestinationSelectItemControlClick);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DestinationMetaControl destinationMetaControl;
        private System.Windows.Forms.Label topLabel;
        private System.Windows.Forms.Label leftLabel;
        private System.Windows.Forms.Label bottomLabel;
        private System.Windows.Forms.Label rightLabel;
    }
}
