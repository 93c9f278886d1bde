/*
 * Window that runs the hotfix from buttons. Each handler calls Hotfix, FileManager or
 * CustomizationChecker directly on the UI thread, shows a WaitPopup during long work and reports
 * the outcome in a message box. The first button's label is worked out from
 * FileManager.BackupExists when the form loads and after every install or revert attempt, so it
 * names the action HotfixBtn will choose on the next click.
 */
using System;
using System.Windows.Forms;

namespace EvroFen
{
    /// <summary>
    /// Main window. The first button installs the hotfix when no backup exists and reverts from
    /// the backup otherwise; the others check for customizations and extract the hotfix files.
    /// </summary>
    public class Start : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button HotfixButton;
        private Button CustomOnlyButton;
        private Button ExtractButton;
        private Label HfInstrcLabel;

        /// <summary>
        /// A single Hotfix instance handles every install and revert started from this window.
        /// </summary>
        private Hotfix hf = new Hotfix();

        public Start()
        {
            InitializeComponent();
        }

        private void Start_Load(object sender, EventArgs e)
        {
            ShowHideRevert();
        }

        //Install the hotfix
        private void HotfixBtn(object sender, EventArgs e)
        {
            Form popUp = null;
            try
            {
                if (!FileManager.BackupExists()) //If unclosed hotfix doesnt exist, hotfix is installed
                {
                    popUp = new WaitPopup("The Hotfix installation is currently running...");
                    popUp.Show();
                    // Refresh paints the popup at once, because the install that follows blocks
                    // the UI thread and no paint messages are handled until it returns.
                    popUp.Refresh();
                    hf.Install(false); //Install the hotfix.
                    popUp.Hide();

                    MessageBox.Show("The hotfix installation has completed successfully",
                            "Hotfix Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else //Otherwise unclosed hotfix exists
                {
                    // The backup folder's creation time is shown as the install time, so the user
                    // can judge which configuration changes a revert would discard.
                    string hfCreationTime = System.IO.Directory.GetCreationTime(FileManager.BACKUP_PATH).
                        ToString("dd MMMM yyyy h:mm tt");
                    if (MessageBox.Show("All realm configuration changes made since this hotfix was run on\n" +
                        hfCreationTime + 
                        " will be lost if you continue." +
                        "\n\nThis revert function should only be used if you are certain no changes to the configuration have been made." +
                        "\nContact NorsaNo technical support for further assistance." +
                        "\n\nClick OK revert the configuration files from backup, or Cancel to abort this operation.", "WARNING", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                    {
                       popUp = new WaitPopup("The Hotfix uninstallation is currently running...");
                       popUp.Show();
                       popUp.Refresh();
                       hf.Uninstall(); //Revert the hotfix
                       popUp.Hide();

                       MessageBox.Show("All the backup files have been reverted to their respective locations successfully", 
                           "Revert Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the popup is hidden before the error message, so it does not cover
                // it, and the window stays open for another attempt.
                if (popUp != null)
                    popUp.Hide();
                MessageBox.Show(ex.Message, "Hotfix Task Aborted", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (popUp != null) 
                popUp.Dispose();

            // Runs after success, cancel or failure alike, so the button text matches whether a
            // backup now exists, even after a partly completed install or revert.
            ShowHideRevert();
        }

        private void CustomOnlyBtn(object sender, EventArgs e)
        {
            WaitPopup popUp = new WaitPopup("The Customization Check is currently running...");
            popUp.Show();
            popUp.Refresh();
            try
            {
                CustomizationChecker.CheckCustomization(FileManager.GetIdpVer(false), FileManager.ListAllRealmPaths(false));
            }
            catch
            {
                // If the check throws, the popup is closed and the exception is rethrown out of
                // this click handler instead of being shown in a message box.
                popUp.Dispose();
                throw;
            }
            popUp.Hide();

            // The result is read from the static CustomizationChecker.custom flag after
            // CheckCustomization returns, not from a return value.
            if (CustomizationChecker.custom)
            {                 
                MessageBox.Show("Conflicting customizations have been made on the appliance. Refer to the Customization log to see which realms and files are custom. Contact NorsaNo support for assistance.",
                    "Customizations Found", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("All files on the appliance are standard. The hotfix can safely be installed.", 
                    "No Customizations Found", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            popUp.Dispose();
        }

        //Extracts the files to the extraction location
        private void ExtractBtn(object sender, EventArgs e)
        {
            // Extraction has no popup and no exception handling, so a failure here propagates out
            // of the click handler.
            FileManager.ExtractResources();

            MessageBox.Show("All hotfix files can now be found at " + Application.StartupPath + "\\Hotfixes.",
                "Extraction Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// If a backup exists the button reverts, otherwise it installs, which matches the branch
        /// HotfixBtn takes.
        /// </summary>
        private void ShowHideRevert()
        {
            if (FileManager.BackupExists())
            {
                HotfixButton.Text = "Revert Backup";
            }
            else
            {
                HotfixButton.Text = "Install Hotfix";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out three buttons stacked at x 536, 49 pixels apart, beside the instruction label,
        /// on a fixed-size 700 by 230 window.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Start));
            this.HotfixButton = new Button();
            this.CustomOnlyButton = new Button();
            this.ExtractButton = new Button();
            this.HfInstrcLabel = new Label();
            this.SuspendLayout();
            // 
            // HotfixButton
            // 
            this.HotfixButton.BackColor = System.Drawing.Color.FromArgb(255, 123, 0);
            this.HotfixButton.Location = new System.Drawing.Point(536, 77);
            this.HotfixButton.Name = "HotfixButton";
            this.HotfixButton.Size = new System.Drawing.Size(102, 43);
            this.HotfixButton.TabIndex = 1;
            this.HotfixButton.UseVisualStyleBackColor = false;
            this.HotfixButton.Click += new EventHandler(this.HotfixBtn);
            // 
            // CustomOnlyButton
            // 
            this.CustomOnlyButton.BackColor = System.Drawing.Color.FromArgb(255, 123, 0);
            this.CustomOnlyButton.Location = new System.Drawing.Point(536, 126);
            this.CustomOnlyButton.Name = "CustomOnlyButton";
            this.CustomOnlyButton.Size = new System.Drawing.Size(102, 43);
            this.CustomOnlyButton.TabIndex = 4;
            this.CustomOnlyButton.Text = "Check Customizations";
            this.CustomOnlyButton.UseVisualStyleBackColor = false;
            this.CustomOnlyButton.Click += new EventHandler(this.CustomOnlyBtn);
            // 
            // ExtractButton
            // 
            this.ExtractButton.BackColor = System.Drawing.Color.FromArgb(255, 123, 0);
            this.ExtractButton.Location = new System.Drawing.Point(536, 175);
            this.ExtractButton.Name = "ExtractButton";
            this.ExtractButton.Size = new System.Drawing.Size(102, 43);
            this.ExtractButton.TabIndex = 5;
            this.ExtractButton.Text = "Extract Files";
            this.ExtractButton.UseVisualStyleBackColor = false;
            this.ExtractButton.Click += new EventHandler(this.ExtractBtn);
            // 
            // HfInstrcLabel
            // 
            this.HfInstrcLabel.BackColor = System.Drawing.Color.White;
            this.HfInstrcLabel.Location = new System.Drawing.Point(49, 77);
            this.HfInstrcLabel.Name = "HfInstrcLabel";
            this.HfInstrcLabel.Size = new System.Drawing.Size(434, 137);
            this.HfInstrcLabel.TabIndex = 3;
            this.HfInstrcLabel.Text = resources.GetString("HfInstrcLabel.Text");
            // 
            // Start
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::EvroFen.Properties.Resources.HF200106_04;
            this.BackgroundImageLayout = ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(700, 230);
            this.Controls.Add(this.HfInstrcLabel);
            this.Controls.Add(this.HotfixButton);
            this.Controls.Add(this.CustomOnlyButton);
            this.Controls.Add(this.ExtractButton);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Start";
            this.Text = " NorsaNo Hotfix 1.1.0";
            this.Load += new EventHandler(this.Start_Load);
            this.ResumeLayout(false);
        }
    }
}
