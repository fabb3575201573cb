/*
 * Shows a fixed-size About dialog with title, version, developer and contact labels; clicking the
 * phone or e-mail link hands a tel: or mailto: URI to Process.Start, which opens the handler
 * registered for that scheme.
 */
using System;

using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;

using System.Media;
using System.Net.NetworkInformation;

namespace QuadeRio {
    public class About : Form {
        // Methods
        public About() {
            this.InitializeComponent();
        }

        private void About_Load(object sender, EventArgs e) {
        }

        protected override void Dispose(bool disposing) {
            // Releases the container only on an explicit Dispose and only if it exists; the
            // finalizer path skips managed objects.
            if (!disposing ? false : !(this.components == null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended until every control is added, so it runs once at the end.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(About));
            this.okButton = new Button();
            this.emailLabel = new Label();
            this.emailLinkLabel = new LinkLabel();
            this.phoneLabel = new Label();
            this.phoneLinkLabel = new LinkLabel();
            this.developerLabel = new Label();
            this.versionLabel = new Label();
            this.titleLabel = new Label();
            base.SuspendLayout();
            this.okButton.Location = new System.Drawing.Point(0xc4, 0x11b);
            this.okButton.Name = "button1";
            this.okButton.Size = new System.Drawing.Size(0x4b, 0x17);
            this.okButton.TabIndex = 14;
            this.okButton.Text = "ОК";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Visible = false;
            this.emailLabel.AutoSize = true;
            this.emailLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.emailLabel.Location = new System.Drawing.Point(0x21, 0x67);
            this.emailLabel.Name = "label1";
            this.emailLabel.Size = new System.Drawing.Size(0x41, 0x12);
            this.emailLabel.TabIndex = 0x15;
            this.emailLabel.Text = "E-mail:";
            this.emailLinkLabel.AutoSize = true;
            this.emailLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.emailLinkLabel.Location = new System.Drawing.Point(0x5f, 0x66);
            this.emailLinkLabel.Name = "linkLabel";
            this.emailLinkLabel.Size = new System.Drawing.Size(0x93, 0x12);
            this.emailLinkLabel.TabIndex = 20;
            this.emailLinkLabel.TabStop = true;
            this.emailLinkLabel.Text = "support@vendor.example";
            this.emailLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.emailLinkLabel_LinkClicked);
            this.phoneLabel.AutoSize = true;
            this.phoneLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.phoneLabel.Location = new System.Drawing.Point(0x1f, 0x56);
            this.phoneLabel.Name = "LabelInfo1";
            this.phoneLabel.Size = new System.Drawing.Size(0x43, 0x12);
            this.phoneLabel.TabIndex = 0x13;
            this.phoneLabel.Text = "Телефон:";
            this.phoneLinkLabel.AutoSize = true;
            this.phoneLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.phoneLinkLabel.Location = new System.Drawing.Point(0x5f, 0x55);
            this.phoneLinkLabel.Name = "linkLabel1";
            this.phoneLinkLabel.Size = new System.Drawing.Size(0x9c, 0x12);
            this.phoneLinkLabel.TabIndex = 0x10;
            this.phoneLinkLabel.TabStop = true;
            this.phoneLinkLabel.Text = "+7 000 0000000";
            this.phoneLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.phoneLinkLabel_LinkClicked);
            this.developerLabel.AutoSize = true;
            this.developerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.developerLabel.ForeColor = System.Drawing.Color.Black;
            this.developerLabel.Location = new System.Drawing.Point(0x2d, 0x95);
            this.developerLabel.Name = "label1";
            this.developerLabel.Size = new System.Drawing.Size(0xda, 0x12);
            this.developerLabel.TabIndex = 0x12;
            this.developerLabel.Text = "Разработчик ООО \"ПРИМЕР\"";
            this.versionLabel.AutoSize = true;
            this.versionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8f, System.Drawing.FontStyle.Bold);
            this.versionLabel.Location = new System.Drawing.Point(40, 0x30);
            this.versionLabel.Name = "label1";
            this.versionLabel.Size = new System.Drawing.Size(0x23, 13);
            this.versionLabel.TabIndex = 0x11;
            this.versionLabel.Text = "v.2.0";
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Arial Black", 21.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.titleLabel.ForeColor = System.Drawing.Color.SaddleBrown;
            this.titleLabel.Location = new System.Drawing.Point(0x1f, 10);
            this.titleLabel.Name = "label1";
            this.titleLabel.Size = new System.Drawing.Size(0x97, 0x21);
            this.titleLabel.TabIndex = 15;
            this.titleLabel.Text = "zMigrator";
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.PowderBlue;
            this.BackgroundImageLayout = ImageLayout.None;
            base.ClientSize = new System.Drawing.Size(0x147, 0xb0);
            base.Controls.Add(this.emailLabel);
            base.Controls.Add(this.emailLinkLabel);
            base.Controls.Add(this.phoneLabel);
            base.Controls.Add(this.phoneLinkLabel);
            base.Controls.Add(this.developerLabel);
            base.Controls.Add(this.versionLabel);
            base.Controls.Add(this.titleLabel);
            base.Controls.Add(this.okButton);
            base.Icon = (Icon)manager.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "About";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "About";
            base.Load += new EventHandler(this.About_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// The tel: scheme hands the number to the default dialer.
        /// </summary>
        private void phoneLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            Process process = Process.Start("tel:+70000000000");
        }

        /// <summary>
        /// The mailto: scheme opens the default mail client addressed to support.
        /// </summary>
        private void emailLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => Process.Start("mailto:support@vendor.example");

        // Fields
        private Button okButton;
        private Label emailLabel;
        private LinkLabel emailLinkLabel;
        private Label phoneLabel;
        private LinkLabel phoneLinkLabel;
        private Label developerLabel;
        private Label versionLabel;
        private Label titleLabel;
        private System.ComponentModel.IContainer components;
    }
}
