namespace Adjstuf
{
    partial class CustomDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomDialog));
            this.panel1 = new System.Windows.Forms.Panel();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Location = new System.Drawing.Point(2, 2);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(2);
            this.panel1.Size = new System.Drawing.Size(280, 260);
            this.panel1.TabIndex = 0;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "0.png");
            this.imageList1.Images.SetKeyName(1, "1.png");
            this.imageList1.Images.SetKeyName(2, "2.png");
            this.imageList1.Images.SetKeyName(3, "3.png");
            this.imageList1.Images.SetKeyName(4, "4.png");
            this.imageList1.Images.SetKeyName(5, "5.png");
            this.imageList1.Images.SetKeyName(6, "6.png");
            this.imageList1.Images.SetKeyName(7, "7.png");
            this.imageList1.Images.SetKeyName(8, "8.png");
            this.imageList1.Images.SetKeyName(9, "9.png");
            this.imageList1.Images.SetKeyName(10, "A.png");
            this.imageList1.Images.SetKeyName(11, "B.png");
            this.imageList1.Images.SetKeyName(12, "C.png");
            this.imageList1.Images.SetKeyName(13, "D.png");
            this.imageList1.Images.SetKeyName(14, "E.png");
            this.imageList1.Images.SetKeyName(15, "F.png");
            this.imageList1.Images.SetKeyName(16, "G.png");
            this.imageList1.Images.SetKeyName(17, "H.png");
            this.imageList1.Images.SetKeyName(18, "I.png");
            this.imageList1.Images.SetKeyName(19, "J.png");
            this.imageList1.Images.SetKeyName(20, "K.png");
            this.imageList1.Images.SetKeyName(21, "L.png");
            this.imageList1.Images.SetKeyName(22, "M.png");
            this.imageList1.Images.SetKeyName(23, "N.png");
            this.imageList1.Images.SetKeyName(24, "O.png");
            this.imageList1.Images.SetKeyName(25, "P.png");
            this.imageList1.Images.SetKeyName(26, "Q.png");
            this.imageList1.Images.SetKeyName(27, "R.png");
            this.imageList1.Images.SetKeyName(28, "S.png");
            this.imageList1.Images.SetKeyName(29, "T.png");
            this.imageList1.Images.SetKeyName(30, "U.png");
            this.imageList1.Images.SetKeyName(31, "V.png");
            this.imageList1.Images.SetKeyName(32, "W.png");
            this.imageList1.Images.SetKeyName(33, "X.png");
            this.imageList1.Images.SetKeyName(34, "Y.png");
            this.imageList1.Images.SetKeyName(35, "Z.png");
            // 
            // CustomDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.SteelBlue;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CustomDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "CustomDialog";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ImageList imageList1;
    }
}
