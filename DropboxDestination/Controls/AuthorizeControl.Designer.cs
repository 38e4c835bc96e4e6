using System.ComponentModel;
using System.Windows.Forms;

namespace Net.Tortevik.Destination.Dropbox.Controls {
  partial class AuthorizeControl {
    private IContainer components = null;
    private FlowLayoutPanel notAuthPanel;
    public Button authorizeButton;
    private TextBox textBox1;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthorizeControl));
      this.notAuthPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.textBox1 = new System.Windows.Forms.TextBox();
      this.authorizeButton = new System.Windows.Forms.Button();
      this.notAuthPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // notAuthPanel
      // 
      this.notAuthPanel.AutoSize = true;
      this.notAuthPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.notAuthPanel.Controls.Add(this.textBox1);
      this.notAuthPanel.Controls.Add(this.authorizeButton);
      this.notAuthPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.notAuthPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.notAuthPanel.Location = new System.Drawing.Point(0, 0);
      this.notAuthPanel.Name = "notAuthPanel";
      this.notAuthPanel.Size = new System.Drawing.Size(190, 81);
      this.notAuthPanel.TabIndex = 2;
      // 
      // textBox1
      // 
      this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.textBox1.Cursor = System.Windows.Forms.Cursors.Arrow;
      this.textBox1.Location = new System.Drawing.Point(3, 6);
      this.textBox1.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
      this.textBox1.Multiline = true;
      this.textBox1.Name = "textBox1";
      this.textBox1.ReadOnly = true;
      this.textBox1.Size = new System.Drawing.Size(184, 41);
      this.textBox1.TabIndex = 2;
      this.textBox1.TabStop = false;
      this.textBox1.Text = "Click \"Authorize\" to open the browser and allow {0} to access Dropbox. Click Fini" +
          "sh when done.";
      // 
      // authorizeButton
      // 
      this.authorizeButton.AccessibleName = "AuthorizeButton";
      this.authorizeButton.Image = ((System.Drawing.Image)(resources.GetObject("authorizeButton.Image")));
      this.authorizeButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.authorizeButton.Location = new System.Drawing.Point(1, 53);
      this.authorizeButton.Margin = new System.Windows.Forms.Padding(1, 3, 3, 3);
      this.authorizeButton.Name = "authorizeButton";
      this.authorizeButton.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
      this.authorizeButton.Size = new System.Drawing.Size(119, 25);
      this.authorizeButton.TabIndex = 1;
      this.authorizeButton.Text = "Authorize...";
      this.authorizeButton.UseVisualStyleBackColor = true;
      this.authorizeButton.Click += new System.EventHandler(this.AuthorizeButtonClick);
      // 
      // AuthorizeControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Controls.Add(this.notAuthPanel);
      this.Name = "AuthorizeControl";
      this.Size = new System.Drawing.Size(190, 81);
      this.Load += new System.EventHandler(this.AuthorizeControlLoad);
      this.notAuthPanel.ResumeLayout(false);
      this.notAuthPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
