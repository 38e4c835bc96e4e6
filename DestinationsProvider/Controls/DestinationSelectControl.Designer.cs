namespace DestinationsProvider.Controls
{
    partial class DestinationSelectControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.destinationsPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(9, 6, 16, 3);
            this.panel1.Size = new System.Drawing.Size(240, 31);
            this.panel1.TabIndex = 0;
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.textBox1.Location = new System.Drawing.Point(9, 6);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(215, 22);
            this.textBox1.TabIndex = 0;
            this.textBox1.TabStop = false;
            this.textBox1.Text = "Select where to store the backups";
            // 
            // destinationsPanel
            // 
            this.destinationsPanel.AutoSize = true;
            this.destinationsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.destinationsPanel.ColumnCount = 1;
            this.destinationsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.destinationsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.destinationsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.destinationsPanel.Location = new System.Drawing.Point(0, 31);
            this.destinationsPanel.Name = "destinationsPanel";
            this.destinationsPanel.RowCount = 1;
            this.destinationsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.destinationsPanel.Size = new System.Drawing.Size(240, 100);
            this.destinationsPanel.TabIndex = 1;
            // 
            // DestinationSelectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.destinationsPanel);
            this.Controls.Add(this.panel1);
            this.Name = "DestinationSelectControl";
            this.Size = new System.Drawing.Size(240, 131);
            this.Load += new System.EventHandler(this.DestinationSelectControlLoad);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.TableLayoutPanel destinationsPanel;
    }
}
