namespace DestinationsProvider.Controls
{
    partial class DestinationMetaControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DestinationMetaControl));
            this.upgradeLinkLabel = new System.Windows.Forms.LinkLabel();
            this.mainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.destinationPictureBox = new System.Windows.Forms.PictureBox();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.upgradeLinkBox = new System.Windows.Forms.PictureBox();
            this.itemLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.destinationShortDescriptionLabel = new System.Windows.Forms.LinkLabel();
            this.setTrialLinkLabel = new System.Windows.Forms.LinkLabel();
            this.destinationDescriptionLabel = new System.Windows.Forms.Label();
            this.mainLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.destinationPictureBox)).BeginInit();
            this.flowLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upgradeLinkBox)).BeginInit();
            this.itemLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // upgradeLinkLabel
            // 
            this.upgradeLinkLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.upgradeLinkLabel.AutoSize = true;
            this.upgradeLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.upgradeLinkLabel.LinkColor = System.Drawing.SystemColors.ControlText;
            this.upgradeLinkLabel.Location = new System.Drawing.Point(5, 0);
            this.upgradeLinkLabel.Margin = new System.Windows.Forms.Padding(5, 0, 0, 6);
            this.upgradeLinkLabel.Name = "upgradeLinkLabel";
            this.upgradeLinkLabel.Size = new System.Drawing.Size(57, 13);
            this.upgradeLinkLabel.TabIndex = 37;
            this.upgradeLinkLabel.TabStop = true;
            this.upgradeLinkLabel.Text = "Upgrade...";
            // 
            // mainLayoutPanel
            // 
            this.mainLayoutPanel.AccessibleName = "";
            this.mainLayoutPanel.AutoSize = true;
            this.mainLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mainLayoutPanel.ColumnCount = 2;
            this.mainLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mainLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mainLayoutPanel.Controls.Add(this.destinationPictureBox, 0, 0);
            this.mainLayoutPanel.Controls.Add(this.flowLayoutPanel2, 1, 2);
            this.mainLayoutPanel.Controls.Add(this.itemLayoutPanel, 1, 0);
            this.mainLayoutPanel.Controls.Add(this.destinationDescriptionLabel, 1, 1);
            this.mainLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.mainLayoutPanel.Name = "mainLayoutPanel";
            this.mainLayoutPanel.RowCount = 3;
            this.mainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainLayoutPanel.Size = new System.Drawing.Size(155, 58);
            this.mainLayoutPanel.TabIndex = 1;
            this.mainLayoutPanel.MouseEnter += new System.EventHandler(this.MainLayoutPanelMouseEnter);
            // 
            // destinationPictureBox
            // 
            this.destinationPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.destinationPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.destinationPictureBox.Image = global::DestinationsProvider.Properties.Resources.folder_dst_24;
            this.destinationPictureBox.InitialImage = null;
            this.destinationPictureBox.Location = new System.Drawing.Point(3, 3);
            this.destinationPictureBox.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.destinationPictureBox.Name = "destinationPictureBox";
            this.destinationPictureBox.Size = new System.Drawing.Size(24, 24);
            this.destinationPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.destinationPictureBox.TabIndex = 0;
            this.destinationPictureBox.TabStop = false;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel2.Controls.Add(this.upgradeLinkLabel);
            this.flowLayoutPanel2.Controls.Add(this.upgradeLinkBox);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(30, 39);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(125, 19);
            this.flowLayoutPanel2.TabIndex = 0;
            // 
            // upgradeLinkBox
            // 
            this.upgradeLinkBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.upgradeLinkBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.upgradeLinkBox.Image = ((System.Drawing.Image)(resources.GetObject("upgradeLinkBox.Image")));
            this.upgradeLinkBox.Location = new System.Drawing.Point(62, 1);
            this.upgradeLinkBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 6);
            this.upgradeLinkBox.Name = "upgradeLinkBox";
            this.upgradeLinkBox.Size = new System.Drawing.Size(10, 10);
            this.upgradeLinkBox.TabIndex = 36;
            this.upgradeLinkBox.TabStop = false;
            // 
            // itemLayoutPanel
            // 
            this.itemLayoutPanel.AutoSize = true;
            this.itemLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.itemLayoutPanel.ColumnCount = 2;
            this.itemLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.itemLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.itemLayoutPanel.Controls.Add(this.destinationShortDescriptionLabel, 0, 0);
            this.itemLayoutPanel.Controls.Add(this.setTrialLinkLabel, 1, 0);
            this.itemLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.itemLayoutPanel.Location = new System.Drawing.Point(32, 3);
            this.itemLayoutPanel.Margin = new System.Windows.Forms.Padding(2, 3, 3, 3);
            this.itemLayoutPanel.Name = "itemLayoutPanel";
            this.itemLayoutPanel.RowCount = 1;
            this.itemLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.itemLayoutPanel.Size = new System.Drawing.Size(120, 21);
            this.itemLayoutPanel.TabIndex = 1;
            // 
            // destinationShortDescriptionLabel
            // 
            this.destinationShortDescriptionLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.destinationShortDescriptionLabel.AutoSize = true;
            this.destinationShortDescriptionLabel.Location = new System.Drawing.Point(3, 4);
            this.destinationShortDescriptionLabel.Name = "destinationShortDescriptionLabel";
            this.destinationShortDescriptionLabel.Size = new System.Drawing.Size(60, 13);
            this.destinationShortDescriptionLabel.TabIndex = 2;
            this.destinationShortDescriptionLabel.TabStop = true;
            this.destinationShortDescriptionLabel.Text = "Description";
            // 
            // setTrialLinkLabel
            // 
            this.setTrialLinkLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.setTrialLinkLabel.AutoSize = true;
            this.setTrialLinkLabel.Location = new System.Drawing.Point(69, 4);
            this.setTrialLinkLabel.Name = "setTrialLinkLabel";
            this.setTrialLinkLabel.Size = new System.Drawing.Size(48, 13);
            this.setTrialLinkLabel.TabIndex = 3;
            this.setTrialLinkLabel.TabStop = true;
            this.setTrialLinkLabel.Text = "Try now!";
            // 
            // destinationDescriptionLabel
            // 
            this.destinationDescriptionLabel.AutoSize = true;
            this.destinationDescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.destinationDescriptionLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.destinationDescriptionLabel.Location = new System.Drawing.Point(36, 27);
            this.destinationDescriptionLabel.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
            this.destinationDescriptionLabel.Name = "destinationDescriptionLabel";
            this.destinationDescriptionLabel.Size = new System.Drawing.Size(69, 12);
            this.destinationDescriptionLabel.TabIndex = 2;
            this.destinationDescriptionLabel.Text = "Full Description";
            this.destinationDescriptionLabel.Visible = false;
            // 
            // DestinationMetaControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.mainLayoutPanel);
            this.Name = "DestinationMetaControl";
            this.Size = new System.Drawing.Size(155, 58);
            this.mainLayoutPanel.ResumeLayout(false);
            this.mainLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.destinationPictureBox)).EndInit();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upgradeLinkBox)).EndInit();
            this.itemLayoutPanel.ResumeLayout(false);
            this.itemLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox destinationPictureBox;
        private System.Windows.Forms.PictureBox upgradeLinkBox;
        private System.Windows.Forms.LinkLabel upgradeLinkLabel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel itemLayoutPanel;
        private System.Windows.Forms.LinkLabel destinationShortDescriptionLabel;
        private System.Windows.Forms.LinkLabel setTrialLinkLabel;
        private System.Windows.Forms.TableLayoutPanel mainLayoutPanel;
        private System.Windows.Forms.Label destinationDescriptionLabel;

    }
}
