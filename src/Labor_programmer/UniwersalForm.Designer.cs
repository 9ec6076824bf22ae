namespace Labor_programmer
{
    partial class UniwersalForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.fieldsPanel = new System.Windows.Forms.TableLayoutPanel();
            this.statusLab = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // timer2
            // 
            this.timer2.Interval = 1000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // fieldsPanel
            // 
            this.fieldsPanel.AutoSize = true;
            this.fieldsPanel.ColumnCount = 3;
            this.fieldsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.fieldsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.fieldsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.fieldsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.fieldsPanel.Location = new System.Drawing.Point(0, 0);
            this.fieldsPanel.Name = "fieldsPanel";
            this.fieldsPanel.Padding = new System.Windows.Forms.Padding(8);
            this.fieldsPanel.Size = new System.Drawing.Size(480, 256);
            this.fieldsPanel.TabIndex = 0;
            // 
            // statusLab
            // 
            this.statusLab.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.statusLab.Location = new System.Drawing.Point(0, 256);
            this.statusLab.Name = "statusLab";
            this.statusLab.Size = new System.Drawing.Size(480, 24);
            this.statusLab.TabIndex = 1;
            this.statusLab.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // UniwersalForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 280);
            this.Controls.Add(this.fieldsPanel);
            this.Controls.Add(this.statusLab);
            this.Name = "UniwersalForm";
            this.Text = "UniwersalForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UniwersalForm_FormClosing);
            this.Load += new System.EventHandler(this.UniwersalForm_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.TableLayoutPanel fieldsPanel;
        private System.Windows.Forms.Label statusLab;
    }
}
