/*
 * Converts a tree of exported folders, listed in Program.arrSelectedFolders under
 * Program.TopFolder, into one of several outputs chosen on a WinForms form: a PST, one or many
 * mbox files, or per-item EML, EMLX, MSG, HTML, MHTML, vCard or iCalendar files. btnBrowse_Click
 * records the output path in Program.outputLocation. btnCreatePST_Click checks that path against
 * the chosen type, stores the choice in Program.outputType and Program.MBoxType, and starts
 * StartCreating on a worker thread. StartCreating opens the shared outputs (PST folders or the
 * single mbox writer), hands each qualifying folder to BindAllGrid, then closes what it opened.
 * BindAllGrid reads each file and, depending on whether the folder path names calendar or
 * contacts, parses calendar or contact metadata or loads .eml/.emlx messages, while progress is
 * marshalled back to the UI thread by BindLabel and BindLabelCount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Calendar;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;
using System.Globalization;

namespace TgzToPstConvertor
{
    /// <summary>
    /// Apart from the controls, the fields hold run state that the worker thread reads and writes:
    /// the PST calendar and contacts folders, the open mbox writer or writers, and the counters
    /// shown in the progress text.
    /// </summary>
    public class ConvertFormEML : Form
    {
        private TextBox txtOutput;
        private Button btnBrowse;
        private Button btnCreatePST;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private TextBox txtFolder;
        private TextBox txtCount;
        private Label label1;
        private System.ComponentModel.IContainer components = null;
        private string SelectedFolder = string.Empty;
        private GroupBox groupBox1;
        private RadioButton rdCalander;
        private RadioButton rdPST;
        private RadioButton rdVCard;
        private RadioButton rdMHTML;
        private RadioButton rdHTML;
        private RadioButton rdMSG;
        private RadioButton rdEMLx;
        private RadioButton rdEML;
        /// <summary>
        /// Set when a PST run starts to the predefined Appointments folder; every calendar item of
        /// a PST run is added here, whatever source folder it came from.
        /// </summary>
        private Aspose.Email.Storage.Pst.FolderInfo GFolderinfoCAL = null;
        /// <summary>
        /// Set at the same point to the predefined Contacts folder; every contact of a PST run
        /// lands here.
        /// </summary>
        private Aspose.Email.Storage.Pst.FolderInfo GFolderinfoCON = null;

        private System.Collections.ArrayList arrDEL = new System.Collections.ArrayList();

        /// <summary>
        /// Incremented on the worker thread by BindAllGrid's progress call, and set back to 1 on
        /// the UI thread when BindLabelCount receives "Reset".
        /// </summary>
        private int TotalMessages = 1;

        /// <summary>
        /// Serial number given to each calendar or contact record; BindAllGrid puts it back to 1
        /// for every folder, so numbering restarts per folder.
        /// </summary>
        private int nextSNo = 1;
        private ProgressBar progressBar1;
        private ProgressBar progressBar2;
        private RadioButton rdMBox;
        private GroupBox grpMBox;
        private RadioButton rdMultipleMBox;
        private RadioButton rdSingleMBox;
        private FolderBrowserDialog folderBrowserDialog1;
        /// <summary>
        /// The writer that both Create_MBOX_From_EML_* methods act on; in multiple mode it must be
        /// pointed at the right directory's writer before each call, because those methods only use
        /// this field.
        /// </summary>
        private MboxStorageWriter writer = null;
        /// <summary>
        /// The multiple mbox writers of a run, one for each inbox.mbox, closed when the run ends.
        /// </summary>
        private Dictionary<string, MboxStorageWriter> mboxWriters = new Dictionary<string, MboxStorageWriter>();

        /// <summary>
        /// Builds the controls only; no conversion state is prepared until Create Now is pressed.
        /// </summary>
        public ConvertFormEML()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes only the designer component container; the PST and mbox writers are closed by
        /// StartCreating at the end of a run, not here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and defaults: PST is preselected, the MBox Type group starts disabled with
        /// multiple mbox preselected, and the marquee bar starts hidden; progressBar1 and
        /// progressBar2 overlap, and BindLabel swaps which one is visible.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertFormEML));
            this.txtOutput = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnCreatePST = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.txtFolder = new System.Windows.Forms.TextBox();
            this.txtCount = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rdMBox = new System.Windows.Forms.RadioButton();
            this.grpMBox = new System.Windows.Forms.GroupBox();
            this.rdMultipleMBox = new System.Windows.Forms.RadioButton();
            this.rdSingleMBox = new System.Windows.Forms.RadioButton();
            this.rdCalander = new System.Windows.Forms.RadioButton();
            this.rdPST = new System.Windows.Forms.RadioButton();
            this.rdVCard = new System.Windows.Forms.RadioButton();
            this.rdMHTML = new System.Windows.Forms.RadioButton();
            this.rdHTML = new System.Windows.Forms.RadioButton();
            this.rdMSG = new System.Windows.Forms.RadioButton();
            this.rdEMLx = new System.Windows.Forms.RadioButton();
            this.rdEML = new System.Windows.Forms.RadioButton();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBox1.SuspendLayout();
            this.grpMBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtOutput
            // 
            this.txtOutput.BackColor = System.Drawing.Color.White;
            this.txtOutput.Font = new System.Drawing.Font("Verdana", 10F);
            this.txtOutput.Location = new System.Drawing.Point(15, 190);
            this.txtOutput.Multiline = true;
            this.txtOutput.Name = "txtOutput";
            this.txtOutput.ReadOnly = true;
            this.txtOutput.Size = new System.Drawing.Size(561, 24);
            this.txtOutput.TabIndex = 0;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Font = new System.Drawing.Font("Verdana", 10F);
            this.btnBrowse.Image = ((System.Drawing.Image)(resources.GetObject("btnBrowse.Image")));
            this.btnBrowse.Location = new System.Drawing.Point(582, 189);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(122, 24);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnBrowse.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnCreatePST
            // 
            this.btnCreatePST.Font = new System.Drawing.Font("Verdana", 10F);
            this.btnCreatePST.Image = ((System.Drawing.Image)(resources.GetObject("btnCreatePST.Image")));
            this.btnCreatePST.Location = new System.Drawing.Point(284, 302);
            this.btnCreatePST.Name = "btnCreatePST";
            this.btnCreatePST.Size = new System.Drawing.Size(154, 33);
            this.btnCreatePST.TabIndex = 2;
            this.btnCreatePST.Text = "Create Now";
            this.btnCreatePST.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnCreatePST.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnCreatePST.UseVisualStyleBackColor = true;
            this.btnCreatePST.Click += new System.EventHandler(this.btnCreatePST_Click);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "Personal Storage Files (*.pst)|*.pst";
            // 
            // txtFolder
            // 
            this.txtFolder.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.txtFolder.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtFolder.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFolder.ForeColor = System.Drawing.Color.MidnightBlue;
            this.txtFolder.Location = new System.Drawing.Point(23, 224);
            this.txtFolder.Multiline = true;
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.Size = new System.Drawing.Size(681, 20);
            this.txtFolder.TabIndex = 4;
            this.txtFolder.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtCount
            // 
            this.txtCount.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.txtCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtCount.Font = new System.Drawing.Font("Verdana", 10F);
            this.txtCount.ForeColor = System.Drawing.Color.Teal;
            this.txtCount.Location = new System.Drawing.Point(23, 250);
            this.txtCount.Multiline = true;
            this.txtCount.Name = "txtCount";
            this.txtCount.Size = new System.Drawing.Size(681, 20);
            this.txtCount.TabIndex = 5;
            this.txtCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Verdana", 10F);
            this.label1.Location = new System.Drawing.Point(15, 171);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(169, 17);
            this.label1.TabIndex = 6;
            this.label1.Text = "Select Output Location";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rdMBox);
            this.groupBox1.Controls.Add(this.grpMBox);
            this.groupBox1.Controls.Add(this.rdCalander);
            this.groupBox1.Controls.Add(this.rdPST);
            this.groupBox1.Controls.Add(this.rdVCard);
            this.groupBox1.Controls.Add(this.rdMHTML);
            this.groupBox1.Controls.Add(this.rdHTML);
            this.groupBox1.Controls.Add(this.rdMSG);
            this.groupBox1.Controls.Add(this.rdEMLx);
            this.groupBox1.Controls.Add(this.rdEML);
            this.groupBox1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(18, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(686, 155);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select Output Location";
            // 
            // rdMBox
            // 
            this.rdMBox.AutoSize = true;
            this.rdMBox.Location = new System.Drawing.Point(130, 113);
            this.rdMBox.Name = "rdMBox";
            this.rdMBox.Size = new System.Drawing.Size(90, 18);
            this.rdMBox.TabIndex = 9;
            this.rdMBox.Text = "MBox Files";
            this.rdMBox.UseVisualStyleBackColor = true;
            this.rdMBox.CheckedChanged += new System.EventHandler(this.rdMBox_CheckedChanged);
            // 
            // grpMBox
            // 
            this.grpMBox.Controls.Add(this.rdMultipleMBox);
            this.grpMBox.Controls.Add(this.rdSingleMBox);
            this.grpMBox.Enabled = false;
            this.grpMBox.Location = new System.Drawing.Point(224, 97);
            this.grpMBox.Name = "grpMBox";
            this.grpMBox.Size = new System.Drawing.Size(361, 52);
            this.grpMBox.TabIndex = 8;
            this.grpMBox.TabStop = false;
            this.grpMBox.Text = "MBox Type";
            // 
            // rdMultipleMBox
            // 
            this.rdMultipleMBox.AutoSize = true;
            this.rdMultipleMBox.Checked = true;
            this.rdMultipleMBox.Location = new System.Drawing.Point(51, 21);
            this.rdMultipleMBox.Name = "rdMultipleMBox";
            this.rdMultipleMBox.Size = new System.Drawing.Size(135, 18);
            this.rdMultipleMBox.TabIndex = 1;
            this.rdMultipleMBox.TabStop = true;
            this.rdMultipleMBox.Text = "Multiple MBox File";
            this.rdMultipleMBox.UseVisualStyleBackColor = true;
            // 
            // rdSingleMBox
            // 
            this.rdSingleMBox.AutoSize = true;
            this.rdSingleMBox.Location = new System.Drawing.Point(209, 21);
            this.rdSingleMBox.Name = "rdSingleMBox";
            this.rdSingleMBox.Size = new System.Drawing.Size(125, 18);
            this.rdSingleMBox.TabIndex = 0;
            this.rdSingleMBox.Text = "Single MBox File";
            this.rdSingleMBox.UseVisualStyleBackColor = true;
            // 
            // rdCalander
            // 
            this.rdCalander.AutoSize = true;
            this.rdCalander.Location = new System.Drawing.Point(518, 73);
            this.rdCalander.Name = "rdCalander";
            this.rdCalander.Size = new System.Drawing.Size(152, 18);
            this.rdCalander.TabIndex = 7;
            this.rdCalander.Text = "Calander Files(*.ics)";
            this.rdCalander.UseVisualStyleBackColor = true;
            // 
            // rdPST
            // 
            this.rdPST.AutoSize = true;
            this.rdPST.Checked = true;
            this.rdPST.Location = new System.Drawing.Point(17, 25);
            this.rdPST.Name = "rdPST";
            this.rdPST.Size = new System.Drawing.Size(115, 18);
            this.rdPST.TabIndex = 6;
            this.rdPST.TabStop = true;
            this.rdPST.Text = "PST File(*.pst)";
            this.rdPST.UseVisualStyleBackColor = true;
            // 
            // rdVCard
            // 
            this.rdVCard.AutoSize = true;
            this.rdVCard.Location = new System.Drawing.Point(355, 73);
            this.rdVCard.Name = "rdVCard";
            this.rdVCard.Size = new System.Drawing.Size(135, 18);
            this.rdVCard.TabIndex = 5;
            this.rdVCard.Text = "VCard Files(*.vcf)";
            this.rdVCard.UseVisualStyleBackColor = true;
            // 
            // rdMHTML
            // 
            this.rdMHTML.AutoSize = true;
            this.rdMHTML.Location = new System.Drawing.Point(175, 73);
            this.rdMHTML.Name = "rdMHTML";
            this.rdMHTML.Size = new System.Drawing.Size(160, 18);
            this.rdMHTML.TabIndex = 4;
            this.rdMHTML.Text = "MHTML Files(*.mhtml)";
            this.rdMHTML.UseVisualStyleBackColor = true;
            // 
            // rdHTML
            // 
            this.rdHTML.AutoSize = true;
            this.rdHTML.Location = new System.Drawing.Point(16, 73);
            this.rdHTML.Name = "rdHTML";
            this.rdHTML.Size = new System.Drawing.Size(139, 18);
            this.rdHTML.TabIndex = 3;
            this.rdHTML.Text = "HTML Files(*.html)";
            this.rdHTML.UseVisualStyleBackColor = true;
            // 
            // rdMSG
            // 
            this.rdMSG.AutoSize = true;
            this.rdMSG.Location = new System.Drawing.Point(518, 25);
            this.rdMSG.Name = "rdMSG";
            this.rdMSG.Size = new System.Drawing.Size(132, 18);
            this.rdMSG.TabIndex = 2;
            this.rdMSG.Text = "MSG Files(*.msg)";
            this.rdMSG.UseVisualStyleBackColor = true;
            // 
            // rdEMLx
            // 
            this.rdEMLx.AutoSize = true;
            this.rdEMLx.Location = new System.Drawing.Point(355, 24);
            this.rdEMLx.Name = "rdEMLx";
            this.rdEMLx.Size = new System.Drawing.Size(140, 18);
            this.rdEMLx.TabIndex = 1;
            this.rdEMLx.Text = "EMLx Files(*.emlx)";
            this.rdEMLx.UseVisualStyleBackColor = true;
            // 
            // rdEML
            // 
            this.rdEML.AutoSize = true;
            this.rdEML.Location = new System.Drawing.Point(175, 25);
            this.rdEML.Name = "rdEML";
            this.rdEML.Size = new System.Drawing.Size(126, 18);
            this.rdEML.TabIndex = 0;
            this.rdEML.Text = "EML Files(*.eml)";
            this.rdEML.UseVisualStyleBackColor = true;
            // 
            // progressBar1
            // 
            this.progressBar1.BackColor = System.Drawing.Color.Brown;
            this.progressBar1.Location = new System.Drawing.Point(10, 279);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(694, 5);
            this.progressBar1.TabIndex = 87;
            // 
            // progressBar2
            // 
            this.progressBar2.Location = new System.Drawing.Point(10, 277);
            this.progressBar2.MarqueeAnimationSpeed = 10;
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(694, 10);
            this.progressBar2.Step = 1;
            this.progressBar2.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar2.TabIndex = 86;
            this.progressBar2.Visible = false;
            // 
            // ConvertFormEML
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.ClientSize = new System.Drawing.Size(714, 360);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.progressBar2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtCount);
            this.Controls.Add(this.txtFolder);
            this.Controls.Add(this.btnCreatePST);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtOutput);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConvertFormEML";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Convert Form";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.grpMBox.ResumeLayout(false);
            this.grpMBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        // Event Handler for Create Button
        private void btnCreatePST_Click(object sender, EventArgs e)
        {
            // The PST output must end in .pst and single mbox output in .mbox. Folder outputs
            // reject a path with a file extension.
            if (rdPST.Checked == true && txtOutput.Text.Trim().ToLower().EndsWith(".pst") == false)
            {
                MessageBox.Show("Please select valid PST file.");
            }
            else if (rdMBox.Checked == true && rdSingleMBox.Checked == true && txtOutput.Text.Trim().ToLower().EndsWith(".mbox") == false)
            {
                MessageBox.Show("Please select valid MBox file.");
            }
            else if ((rdEML.Checked == true || rdEMLx.Checked == true || rdMSG.Checked == true ||
                rdHTML.Checked == true || rdMHTML.Checked == true || rdVCard.Checked == true ||
                rdCalander.Checked == true || rdMBox.Checked == true && rdMultipleMBox.Checked == true) && Path.HasExtension(txtOutput.Text.Trim()) == true)
            {
                // && binds tighter than ||, so rdMBox with rdMultipleMBox is one term of this
                // list; single mbox is not in it, which is why its .mbox path passes.
                MessageBox.Show("Please select valid folder for creating the desired files.");
            }
            else
            {
                // Reached only when the path suits the type. txtOutput is read-only and in this
                // class is set only by btnBrowse_Click together with Program.outputLocation, so
                // checking its text checks the path the run will use.
                if (rdPST.Checked == true)
                {
                    Program.outputType = "pst";
                }
                else if (rdEML.Checked == true)
                {
                    Program.outputType = "eml";
                }
                else if (rdEMLx.Checked == true)
                {
                    Program.outputType = "emlx";
                }
                else if (rdMSG.Checked == true)
                {
                    Program.outputType = "msg";
                }
                else if (rdHTML.Checked == true)
                {
                    Program.outputType = "html";
                }
                else if (rdMHTML.Checked == true)
                {
                    Program.outputType = "mhtml";
                }
                else if (rdVCard.Checked == true)
                {
                    Program.outputType = "vcf";
                }
                else if (rdCalander.Checked == true)
                {
                    Program.outputType = "ics";
                }
                else if (rdMBox.Checked == true)
                {
                    Program.outputType = "mbox";
                }

                // MBoxType is set even when MBox is not chosen; it is only read together with
                // outputType "mbox", so the extra value does no harm.
                if (rdMultipleMBox.Checked == true)
                {
                    Program.MBoxType = "multiple";
                }
                else
                {
                    Program.MBoxType = "single";
                }

                // The run goes off the UI thread so the form keeps repainting; IsBackground is not
                // set, so the process stays alive until the thread ends even if the form closes.
                Thread t1 = new Thread(new ThreadStart(StartCreating));
                t1.Start();
            }
        }
        /// <summary>
        /// Body of the worker thread. The order matters: shared outputs open before the folder loop
        /// and close after it, and the finishing texts are sent last. An exception reaching the
        /// outer catch ends the run with no message, and the "All Messages Processed." step that
        /// swaps the progress bars back is then skipped.
        /// </summary>
        private void StartCreating()
        {
            try
            {
                // This exact text, three dots and no path, is what BindLabel treats as the start
                // signal to show the marquee bar.
                BindLabel("Processing...");

                Aspose.Email.Storage.Pst.PersonalStorage pst = null;

                if (Program.outputType == "pst")
                {
                    // A Unicode PST is created at the browsed path, and the Contacts and Calendar
                    // folders are made up front so GFolderinfoCON and GFolderinfoCAL exist before
                    // any calendar or contact item is added.
                    pst = Aspose.Email.Storage.Pst.PersonalStorage.Create(Program.outputLocation, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);

                    //create storage top folders
                    pst.CreatePredefinedFolder("Contacts", Aspose.Email.Storage.Pst.StandardIpmFolder.Contacts);
                    pst.CreatePredefinedFolder("Calendar", Aspose.Email.Storage.Pst.StandardIpmFolder.Appointments);

                    GFolderinfoCAL = pst.GetPredefinedFolder(Aspose.Email.Storage.Pst.StandardIpmFolder.Appointments);
                    GFolderinfoCON = pst.GetPredefinedFolder(Aspose.Email.Storage.Pst.StandardIpmFolder.Contacts);
                }

                // TotalMessages counts from 1 during a run, so with the post-increment below, each
                // update shows the number of files handled so far.
                TotalMessages = 1;

                // Single mode opens its one writer here with a null message; BindAllGrid writes
                // into it and the matching call after the loop closes it.
                if (Program.outputType == "mbox" && Program.MBoxType == "single")
                {
                    Create_MBOX_From_EML_Single(Program.outputLocation, null, true, false);
                }

                // One pass per selected folder; each qualifying folder is processed on its own by
                // BindAllGrid, so a failure in one does not stop the next.
                for (int i = 0; i < Program.arrSelectedFolders.Count; i++)
                {
                    bool isCAL = false;
                    bool isCON = false;

                    // The folder kind comes from its path; a path containing both words counts as
                    // calendar, the same precedence BindAllGrid uses when it picks its branch.
                    if (Program.arrSelectedFolders[i].ToString().ToLower().Contains("calendar") == true)
                    {
                        isCAL = true;
                    }
                    else if (Program.arrSelectedFolders[i].ToString().ToLower().Contains("contacts") == true)
                    {
                        isCON = true;
                    }

                    // Which folders each output takes: ics only calendar folders, vcf only
                    // contacts folders, the message formats and mbox only folders that are
                    // neither, and pst all of them.
                    if ((Program.outputType == "ics" && isCAL == false) || (Program.outputType == "vcf" && isCON == false) || ((Program.outputType == "eml" || Program.outputType == "emlx" ||
                        Program.outputType == "msg" || Program.outputType == "html" || Program.outputType == "mhtml" || Program.outputType == "mbox") && (isCON == true || isCAL == true)))
                    {
                        continue;
                    }
                    else
                    {
                        string DirName = Program.arrSelectedFolders[i].ToString();
                        Aspose.Email.Storage.Pst.FolderInfo Folderinfo = null;

                        // Replace removes every occurrence of TopFolder. Example: TopFolder
                        // "C:\exp" and DirName "C:\exp\Inbox\Work\" give "\Inbox\Work\", which is
                        // trimmed to "Inbox\Work" and split into ["Inbox", "Work"].
                        string newPath = DirName.Replace(Program.TopFolder, string.Empty);

                        if (newPath.StartsWith("\\") == true)
                        {
                            newPath = newPath.Substring(1, newPath.Length - 1);
                        }

                        if (newPath.EndsWith("\\") == true)
                        {
                            newPath = newPath.Substring(0, newPath.Length - 1);
                        }
                        string[] arrNewPath = newPath.Split('\\');

                        // Only message folders in a PST run get a target folder; otherwise
                        // Folderinfo stays null, and BindAllGrid uses the global folders or output
                        // file paths instead.
                        if (Program.outputType == "pst" && isCON == false && isCAL == false)
                        {
                            if (arrNewPath.Length == 1)
                            {
                                Folderinfo = pst.RootFolder.GetSubFolder(newPath);

                                if (Folderinfo == null)
                                {
                                    Folderinfo = pst.RootFolder.AddSubFolder(newPath);
                                }
                            }
                            else
                            {
                                // Walks the segments, finding or adding each one under the
                                // previous one, so ["Inbox", "Work"] ends at root\Inbox\Work, and
                                // sibling folders processed later reuse the Inbox already made.
                                foreach (string name in arrNewPath)
                                {
                                    if (Folderinfo == null)
                                    {
                                        Folderinfo = pst.RootFolder.GetSubFolder(name);

                                        if (Folderinfo == null)
                                        {
                                            Folderinfo = pst.RootFolder.AddSubFolder(name);
                                        }
                                    }
                                    else
                                    {
                                        Folderinfo = Folderinfo.GetSubFolder(name) ?? Folderinfo.AddSubFolder(name);
                                    }
                                }
                            }                            
                        }

                        // Five dots plus the path, so BindLabel writes it to txtFolder rather than
                        // treating it as the start signal.
                        BindLabel("Processing....." + newPath);
                        BindAllGrid(DirName, Folderinfo);
                    }
                }

                // Closes the single writer opened before the loop, so all of its messages are
                // flushed before the finishing texts appear.
                if (Program.outputType == "mbox" && Program.MBoxType == "single")
                {
                    Create_MBOX_From_EML_Single(null, null, false, true);
                }

                if (Program.outputType == "mbox" && Program.MBoxType == "multiple")
                {
                    // Each stored writer is placed in the shared field because the end call only
                    // disposes what writer points at; clearing the dictionary afterwards makes the
                    // next run open new writers.
                    foreach (MboxStorageWriter mboxWriter in mboxWriters.Values)
                    {
                        writer = mboxWriter;
                        Create_MBOX_From_EML_Multiple(null, null, false, true);
                    }
                    mboxWriters.Clear();
                }

                // Disposing closes the PST file; this line is reached only when the folder loop
                // finished without an exception.
                if (Program.outputType == "pst")
                {
                    pst.Dispose();
                }

                BindLabel("All Messages Processed.");

                if (Program.outputType == "pst")
                {
                    BindLabelCount("Pst Successfully Created.");
                }
                else
                {
                    BindLabelCount("Required Files Successfully Created.");
                }

                // Sent after the success text, so txtCount keeps that text while the counter goes
                // back to 1.
                BindLabelCount("Reset");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Delegate used to call BindLabel again on the UI thread.
        /// </summary>
        private delegate void _BindLabel(string mess);
        /// <summary>
        /// Invoke is synchronous, so the worker waits until the UI thread has applied the change.
        /// Two exact strings only switch the progress bars and leave txtFolder unchanged; any other
        /// text is shown in txtFolder.
        /// </summary>
        private void BindLabel(string mess)
        {
            try
            {
                if (this.InvokeRequired == true)
                {
                    _BindLabel forCross = new _BindLabel(BindLabel);
                    this.Invoke(forCross, new object[] { mess });
                }
                else
                {
                    if (mess == "Processing...")
                    {
                        progressBar1.Visible = false;
                        progressBar2.Visible = true;
                    }
                    else if (mess == "All Messages Processed.")
                    {
                        progressBar1.Visible = true;
                        progressBar2.Visible = false;
                    }
                    else
                    {
                        txtFolder.Text = mess;
                    }
                }
            }
            catch
            {
            }
        }

        private delegate void _BindLabelCount(string mess);
        /// <summary>
        /// Marshals the same way as BindLabel; "Reset" only sets TotalMessages back to 1 and leaves
        /// txtCount unchanged, and any other text replaces txtCount.
        /// </summary>
        private void BindLabelCount(string mess)
        {
            try
            {
                if (this.InvokeRequired == true)
                {
                    _BindLabelCount forCross = new _BindLabelCount(BindLabelCount);
                    this.Invoke(forCross, new object[] { mess });
                }
                else
                {
                    if (mess == "Reset")
                    {
                        TotalMessages = 1;
                    }
                    else
                    {
                        txtCount.Text = mess;
                    }
                }
            }
            catch
            {
            }
        }

        //Event Handler for Browse Button
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // The filter is reset on every click because the mbox branch below replaces it;
            // without this, a later PST browse would show the mbox filter.
            saveFileDialog1.Filter = "Personal Storage Files (*.pst)|*.pst";

            if (rdPST.Checked == true)
            {
                DialogResult result = saveFileDialog1.ShowDialog();

                // Cancel leaves both the text box and Program.outputLocation at their previous
                // values.
                if (result != DialogResult.Cancel)
                {
                    txtOutput.Text = saveFileDialog1.FileName;
                    Program.outputLocation = saveFileDialog1.FileName;
                }
            }
            else if (rdMBox.Checked == true && rdSingleMBox.Checked == true)
            {
                saveFileDialog1.Filter = "MBox Files (*.mbox)|*.mbox";

                DialogResult result = saveFileDialog1.ShowDialog();

                if (result != DialogResult.Cancel)
                {
                    txtOutput.Text = saveFileDialog1.FileName;
                    Program.outputLocation = saveFileDialog1.FileName;
                }
            }
            else
            {
                // All folder-based outputs, including multiple mbox, browse for a folder rather
                // than a file.
                DialogResult result = folderBrowserDialog1.ShowDialog();

                if (result != DialogResult.Cancel)
                {
                    txtOutput.Text = folderBrowserDialog1.SelectedPath;
                    Program.outputLocation = folderBrowserDialog1.SelectedPath;
                }
            }
        }

        /// <summary>
        /// The single/multiple choice only matters for MBox, so its group is enabled only while
        /// MBox is checked; its selection is kept while disabled.
        /// </summary>
        private void rdMBox_CheckedChanged(object sender, EventArgs e)
        {
            grpMBox.Enabled = rdMBox.Checked;
        }

        /// <summary>
        /// Runs Directory.GetFiles once for each pattern separated by '|' and merges the results,
        /// sorted with the default string comparer. A pattern that fails shows its exception in a
        /// message box and adds nothing, while the other patterns still run. Overlapping patterns
        /// would list a file twice. Returns null only if the outer try fails, for example on a null
        /// pattern.
        /// </summary>
        public string[] GetMyFiles(string path, string searchPattern, SearchOption searchOption)
        {
            try
            {
                string[] searchPatterns = searchPattern.Split('|');
                List<string> files = new List<string>();

                foreach (string sp in searchPatterns)
                {
                    try
                    {
                        files.AddRange(Directory.GetFiles(path, sp, searchOption));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                }

                files.Sort();

                return files.ToArray();
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Converts every file under DirName, subfolders included, into the current output;
        /// Folderinfo is the PST target folder for messages and is null otherwise. Failures of a
        /// single item are swallowed by inner catches. An exception outside them, such as from
        /// reading a file or parsing contact metadata, reaches the outer catch and ends this
        /// folder, and StartCreating moves on to the next one.
        /// </summary>
        private void BindAllGrid(string DirName, Aspose.Email.Storage.Pst.FolderInfo Folderinfo)
        {
            try
            {
                string[] files = GetMyFiles(DirName, "*.*", System.IO.SearchOption.AllDirectories);

                bool isCON = false;
                bool isCAL = false;

                if (DirName.ToLower().Contains("calendar") == true)
                {
                    isCAL = true;
                }

                if (DirName.ToLower().Contains("contacts") == true)
                {
                    isCON = true;
                }

                // Serial numbers restart for each folder.
                nextSNo = 1;

                foreach(var file in files)                
                {
                    // Each file is read fully as text before its branch is chosen; messages are
                    // loaded again by path later.
                    string str = System.IO.File.ReadAllText(file);

                    if (isCAL == true)
                    {
                        try
                        {
                            // Keys are looked up in a lowercased copy of the metadata, so they
                            // ignore case; the description is cut from the text as it was.
                            string strEventText = Program.getBetweenString(str, "metadata\":", "ee\",");
                            string strEvent = strEventText.ToLower();

                            calanderclass calander = new calanderclass();
                            calander.SNo = nextSNo++;
                            MapiCalendar mapicalendar = new MapiCalendar();
                            string key = string.Empty;

                            try
                            {
                                // The subject is cut from the original text between subject":" and
                                // the next quote, so "subject":"Lunch" gives Lunch; any failure
                                // leaves it unset.
                                key = "subject\":\"";
                                int keyindex = str.IndexOf(key);
                                int index2 = str.IndexOf("\"", keyindex + key.Length + 1);

                                calander.subject = mapicalendar.Subject = str.Substring(keyindex + key.Length, index2 - keyindex - key.Length);
                            }
                            catch
                            {

                            }

                            // The keys are read from the lowercased metadata in this order:
                            // description, start, end.
                            ArrayList eventKeys = new ArrayList();
                            eventKeys.Add("desc");
                            eventKeys.Add("st");
                            eventKeys.Add("et");

                            foreach (string eventKey in eventKeys)
                            {
                                try
                                {
                                    // Same length-prefixed layout as the contacts metadata: for
                                    // ":desc5:hello", lengthText is "5" and the description is
                                    // "hello". A missing key skips that field.
                                    string KeyEvent = ":" + eventKey;
                                    int KeyEventlen = KeyEvent.Length;

                                    int KeyEventindex = strEvent.IndexOf(KeyEvent);

                                    if (KeyEventindex == -1)
                                    {
                                        continue;
                                    }

                                    if (eventKey == "desc")
                                    {
                                        try
                                        {
                                            // lengthEndIndex is the colon that ends the length
                                            // digits; the text between the end of the key and this
                                            // colon is the decimal length of the value.
                                            int lengthEndIndex = strEvent.IndexOf(":", KeyEventindex + KeyEventlen);
                                            string lengthText = strEvent.Substring(KeyEventindex + KeyEventlen, lengthEndIndex - KeyEventlen - KeyEventindex);

                                            calander.desc = mapicalendar.Body = strEventText.Substring(lengthEndIndex + 1, Convert.ToInt32(lengthText));
                                        }
                                        catch
                                        {

                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            int lengthEndIndex = strEvent.IndexOf(":", KeyEventindex + KeyEventlen);
                                            string lengthText = strEvent.Substring(KeyEventindex + KeyEventlen, lengthEndIndex - KeyEventlen - KeyEventindex);

                                            string valueText = strEvent.Substring(lengthEndIndex + 1, Convert.ToInt32(lengthText));

                                            // Start and end values are split on ':', and only the
                                            // part after the first colon is used; a value with no
                                            // colon leaves that date unset.
                                            string[] strDATETIME = valueText.Split(':');

                                            if (strDATETIME.Length > 1)
                                            {
                                                string strDATETIMELast = strDATETIME[1];

                                                // A part of at least 13 characters is cut to 13 in
                                                // the form yyyyMMddThhmm, loses its T and parses as
                                                // yyyyMMddHHmm. A shorter part is parsed as a date
                                                // only, from its first 8 characters, and one shorter
                                                // than 8 throws into the catch.
                                                int lastIndex = 13;

                                                if (strDATETIMELast.Length < 13)
                                                {
                                                    lastIndex = strDATETIMELast.Length;
                                                }

                                                string temp1 = strDATETIMELast.ToLower().Substring(0, lastIndex).Replace("t", string.Empty);
                                                DateTime DT = new DateTime();

                                                try
                                                {
                                                    // The original length decides the format: 13 or more
                                                    // characters means date and time, fewer means date
                                                    // only.
                                                    if (strDATETIMELast.Length >= 13)
                                                    {
                                                        DT = DateTime.ParseExact(temp1, "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                                                    }
                                                    else
                                                    {
                                                        DT = DateTime.ParseExact(temp1.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture);
                                                    }
                                                }
                                                catch
                                                {

                                                }

                                                // DT is assigned even when parsing failed, in which
                                                // case it is still new DateTime(), the minimum
                                                // value.
                                                if (eventKey == "st")
                                                {
                                                    calander.st = DT ;
                                                    mapicalendar.StartDate = DT;
                                                }
                                                else
                                                {
                                                    calander.et = DT;
                                                    mapicalendar.EndDate = DT;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }

                            // A PST run puts every calendar item into the one Calendar folder; an
                            // ics run mirrors the source layout instead.
                            if (Program.outputType == "pst")
                            {
                                GFolderinfoCAL.AddMapiMessageItem(mapicalendar);
                            }
                            else if (Program.outputType == "ics")
                            {
                                // Example: TopFolder "C:\exp", file "C:\exp\Calendar\e1.meta" and
                                // outputLocation "D:\out" give "D:\out\\Calendar\e1.ics", which is
                                // collapsed to "D:\out\Calendar\e1.ics"; forward slashes are
                                // converted first, so mixed separators collapse the same way.
                                string icsFile = Program.outputLocation + "\\" + file.Replace(Program.TopFolder, string.Empty).Replace(".meta", ".ics");
                                icsFile = icsFile.Replace("/", "\\");
                                icsFile = icsFile.Replace("\\\\", "\\");

                                if (Directory.Exists(Path.GetDirectoryName(icsFile)) == false)
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(icsFile));
                                }

                                ExtractCalendar(mapicalendar, icsFile);
                            }
                        }
                        catch
                        {
                        }
                    }
                    else if (isCON == true)
                    {
                        try
                        {
                            // Source .meta files whose path contains tgzfiles are deleted here;
                            // str already holds their text, so the parsing below still works.
                            if (file.ToLower().Contains("tgzfiles") == true && file.ToLower().EndsWith(".meta") == true)
                            {
                                File.Delete(file);
                            }
                        }
                        catch
                        {
                        }

                        // Contacts metadata is taken from between these two markers. Keys are
                        // looked up in a lowercased copy, and values are cut from the text as it
                        // was, so they keep their case.
                        string strEvent1Text = Program.getBetweenString(str, "metadata\":\"d3:fldd", "e1:vi10ee");
                        string strEvent1 = strEvent1Text.ToLower();

                        conclass c = new conclass();
                        c.SNo = nextSNo++;

                        System.Type typ = c.GetType();

                        PropertyInfo[] pfi = c.GetType().GetProperties();
                        // For each public property of conclass, ":" plus its lowercased name is
                        // looked up. When found, the property with that lowercased name gets the
                        // name, and the property named name plus "_value" gets the value. Example:
                        // ":nickname3:Ace" gives the length "3" and the value "Ace".
                        foreach (PropertyInfo pf in pfi)
                        {
                            string KeyEvent = ":" + pf.Name.ToLower();
                            int KeyEventlen = KeyEvent.Length;

                            // There is no catch inside this loop: a bad length, or a property name
                            // without a matching lowercased or _value property, throws to
                            // BindAllGrid's outer catch and ends the folder.
                            int KeyEventindex = strEvent1.IndexOf(KeyEvent);

                            if (KeyEventindex == -1)
                            {
                                continue;
                            }

                            int lengthEndIndex = strEvent1.IndexOf(":", KeyEventindex + KeyEventlen);
                            string lengthText = strEvent1.Substring(KeyEventindex + KeyEventlen, lengthEndIndex - KeyEventlen - KeyEventindex);

                            string valueText = strEvent1Text.Substring(lengthEndIndex + 1, Convert.ToInt32(lengthText));

                            PropertyInfo nameProperty = typ.GetProperty(pf.Name.ToLower());
                            nameProperty.SetValue(c, pf.Name.ToLower(), null);

                            PropertyInfo valueProperty = typ.GetProperty(pf.Name.ToLower() + "_value");
                            valueProperty.SetValue(c, valueText, null);
                        }

                        // The given and display names come from fullname, and from firstname only
                        // when fullname is empty; the other fields are copied only when they are
                        // non-empty.
                        MapiContact mapicontact = new MapiContact();

                        if (string.IsNullOrEmpty(c.fullname_value) == false)
                        {
                            mapicontact.NameInfo.GivenName = c.fullname_value;
                        }

                        if (mapicontact.NameInfo.GivenName == null || mapicontact.NameInfo.GivenName == string.Empty)
                        {
                            mapicontact.NameInfo.GivenName = c.firstname_value;
                        }

                        if (string.IsNullOrEmpty(c.nickname_value) == false)
                        {
                            mapicontact.NameInfo.Nickname = c.nickname_value;
                        }

                        if (string.IsNullOrEmpty(c.lastname_value) == false)
                        {
                            mapicontact.NameInfo.Surname = c.lastname_value;
                        }

                        if (string.IsNullOrEmpty(c.middlename_value) == false)
                        {
                            mapicontact.NameInfo.MiddleName = c.middlename_value;
                        }

                        if (string.IsNullOrEmpty(c.fullname_value) == false)
                        {
                            mapicontact.NameInfo.DisplayName = c.fullname_value;
                        }

                        if (mapicontact.NameInfo.DisplayName == null || mapicontact.NameInfo.DisplayName == string.Empty)
                        {
                            mapicontact.NameInfo.DisplayName = c.firstname_value;
                        }

                        if (string.IsNullOrEmpty(c.email_value) == false)
                        {
                            mapicontact.ElectronicAddresses.Email1 = (MapiContactElectronicAddress)c.email_value;
                        }

                        if (string.IsNullOrEmpty(c.email2_value) == false)
                        {
                            mapicontact.ElectronicAddresses.Email2 = (MapiContactElectronicAddress)c.email2_value;
                        }

                        if (string.IsNullOrEmpty(c.homecity_value) == false)
                        {
                            mapicontact.PhysicalAddresses.HomeAddress.City = c.homecity_value;
                        }

                        if (string.IsNullOrEmpty(c.homecountry_value) == false)
                        {
                            mapicontact.PhysicalAddresses.HomeAddress.Country = c.homecountry_value;
                        }

                        if (string.IsNullOrEmpty(c.homestreet_value) == false)
                        {
                            mapicontact.PhysicalAddresses.HomeAddress.Street = c.homestreet_value;
                        }

                        if (string.IsNullOrEmpty(c.homestate_value) == false)
                        {
                            mapicontact.PhysicalAddresses.HomeAddress.StateOrProvince = c.homestate_value;
                        }

                        if (string.IsNullOrEmpty(c.homepostalcode_value) == false)
                        {
                            mapicontact.PhysicalAddresses.HomeAddress.PostalCode = c.homepostalcode_value;
                        }

                        if (string.IsNullOrEmpty(c.homephone_value) == false)
                        {
                            mapicontact.Telephones.HomeTelephoneNumber = c.homephone_value;
                        }

                        if (string.IsNullOrEmpty(c.workcity_value) == false)
                        {
                            mapicontact.PhysicalAddresses.WorkAddress.City = c.workcity_value;
                        }

                        if (string.IsNullOrEmpty(c.workcountry_value) == false)
                        {
                            mapicontact.PhysicalAddresses.WorkAddress.Country = c.workcountry_value;
                        }

                        if (string.IsNullOrEmpty(c.workstreet_value) == false)
                        {
                            mapicontact.PhysicalAddresses.WorkAddress.Street = c.workstreet_value;
                        }

                        if (string.IsNullOrEmpty(c.workstate_value) == false)
                        {
                            mapicontact.PhysicalAddresses.WorkAddress.StateOrProvince = c.workstate_value;
                        }

                        if (string.IsNullOrEmpty(c.workpostalcode_value) == false)
                        {
                            mapicontact.PhysicalAddresses.WorkAddress.PostalCode = c.workpostalcode_value;
                        }

                        if (string.IsNullOrEmpty(c.workfax_value) == false)
                        {
                            mapicontact.ElectronicAddresses.BusinessFax = (MapiContactElectronicAddress)c.workfax_value;
                        }

                        try
                        {
                            // Newlines in the birthday become '-' before Convert.ToDateTime; if
                            // the conversion fails, the birthday stays unset.
                            mapicontact.Events.Birthday = Convert.ToDateTime(c.birthday_value.Replace("\n", "-"));
                        }
                        catch
                        {
                        }

                        if (string.IsNullOrEmpty(c.workurl_value) == false)
                        {
                            mapicontact.PersonalInfo.BusinessHomePage = c.workurl_value;
                        }

                        if (string.IsNullOrEmpty(c.homeurl_value) == false)
                        {
                            mapicontact.PersonalInfo.PersonalHomePage = c.homeurl_value;
                        }

                        if (string.IsNullOrEmpty(c.pager_value) == false)
                        {
                            mapicontact.Telephones.PagerTelephoneNumber = c.pager_value;
                        }

                        try
                        {
                            // PST contacts all go into the one Contacts folder; vcf output follows
                            // the same path rule as ics, with .meta replaced by .vcf.
                            if (Program.outputType == "pst")
                            {
                                GFolderinfoCON.AddMapiMessageItem(mapicontact);
                            }
                            else if (Program.outputType == "vcf")
                            {
                                string vcfFile = Program.outputLocation + "\\" + file.Replace(Program.TopFolder, string.Empty).Replace(".meta", ".vcf");
                                vcfFile = vcfFile.Replace("/", "\\");
                                vcfFile = vcfFile.Replace("\\\\", "\\");

                                if (Directory.Exists(Path.GetDirectoryName(vcfFile)) == false)
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(vcfFile));
                                }

                                ExtractVCard(mapicontact, vcfFile);
                            }
                        }
                        catch
                        {
                        }

                    }
                    else if (file.ToLower().EndsWith(".eml") == true || file.ToLower().EndsWith(".emlx") == true)
                    {
                        // Non-message files in message folders reach none of the branches and are
                        // only counted.
                        // A message that fails to load stays null and is only counted.
                        Aspose.Email.MailMessage mailMessage = null;
                        try
                        {
                            // Loaded once here for the mbox and PST branches; the file outputs
                            // load the message again in SaveToFile.
                            mailMessage = Aspose.Email.MailMessage.Load(file.Trim(), new EmlLoadOptions());
                        }
                        catch
                        {
                        }

                        if (Program.outputType == "mbox" && Program.MBoxType == "multiple")
                        {
                            try
                            {
                                // Example: TopFolder "C:\exp", file "C:\exp\Inbox\m1.eml" and
                                // outputLocation "D:\out" give the folder "D:\out\Inbox" and the
                                // mbox file "D:\out\Inbox\inbox.mbox".
                                string folder = Program.outputLocation + "\\" + file.Replace(Program.TopFolder, string.Empty);
                                folder = folder.Replace("/", "\\");
                                folder = folder.Replace("\\\\", "\\");
                                folder = Path.GetDirectoryName(folder);

                                if (Directory.Exists(folder) == false)
                                {
                                    Directory.CreateDirectory(folder);
                                }

                                // Each output directory gets one file named inbox.mbox. Its
                                // writer is opened for the first message of the run that goes
                                // there, and each message is written with its directory's writer.
                                string mboxFile = "inbox";
                                mboxFile = folder + "\\" + mboxFile;
                                mboxFile = mboxFile.Replace("\\\\", "\\") + ".mbox";

                                // TryGetValue writes straight into the shared writer field. On a
                                // hit, the field points at that file's writer. On a miss, it
                                // becomes null, the start call opens a new writer, and that writer
                                // is stored, so either way the write below goes to the right file.
                                if (mboxWriters.TryGetValue(mboxFile, out writer) == false)
                                {
                                    Create_MBOX_From_EML_Multiple(mboxFile, null, true, false);
                                    mboxWriters.Add(mboxFile, writer);
                                }
                                Create_MBOX_From_EML_Multiple(null, mailMessage, false, false);
                            }
                            catch
                            {
                            }
                        }
                        else if (Program.outputType == "mbox" && Program.MBoxType == "single")
                        {
                            try
                            {
                                // Writes into the one writer that StartCreating opened before the
                                // folder loop.
                                Create_MBOX_From_EML_Single(null, mailMessage, false, false);
                            }
                            catch
                            {
                            }
                        }
                        else if (Program.outputType == "pst")
                        {
                            try
                            {
                                // Converted to MAPI and added to the folder that StartCreating
                                // built from the relative path.
                                MapiMessage mapiMessage = MapiMessage.FromMailMessage(mailMessage);

                                Folderinfo.AddMessage(mapiMessage);
                            }
                            catch
                            {
                            }
                        }
                        else if (Program.outputType == "eml" || Program.outputType == "emlx" || Program.outputType == "msg" || Program.outputType == "html" || Program.outputType == "mhtml")
                        {
                            try
                            {
                                // Path.ChangeExtension swaps only the last extension, so with
                                // output type msg "m1.eml" becomes "m1.msg", and with emlx it
                                // becomes "m1.emlx".
                                string messageFile = Program.outputLocation + "\\" + file.Replace(Program.TopFolder, string.Empty);
                                messageFile = messageFile.Replace("/", "\\");

                                // The output file takes the output type as its extension.
                                messageFile = Path.ChangeExtension(messageFile, Program.outputType);
                                if (Directory.Exists(Path.GetDirectoryName(messageFile)) == false)
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(messageFile));
                                }

                                SaveToFile(file, messageFile);
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Every file visited is counted, whatever its type or outcome, so non-message
                    // files and failed loads also raise the number.
                    BindLabelCount("Processed " + Convert.ToString(TotalMessages++) + " messages");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the contact as a vCard at outLOC; a failure is swallowed, so that contact is
        /// missing from the output with no notice.
        /// </summary>
        private void ExtractVCard(MapiContact mapi, string outLOC)
        {
            try
            {
                mapi.Save(outLOC, ContactSaveFormat.VCard);
            }

            catch
            {
            }
        }

        /// <summary>
        /// Saves the appointment in ICS format at outLOC; a failure is swallowed like in
        /// ExtractVCard.
        /// </summary>
        private void ExtractCalendar(MapiCalendar mapiCAL, string outLOC)
        {
            try
            {
                mapiCAL.Save(outLOC, AppointmentSaveFormat.Ics);
            }

            catch
            {
            }
        }

        /// <summary>
        /// Loads the source message again and saves it according to Program.outputType; emlx is
        /// written with the default EML options, so only its extension differs. Any other output
        /// type writes nothing.
        /// </summary>
        private void SaveToFile(string inputFile, string outputFile)
        {
            try
            {
                Aspose.Email.MailMessage mailMessage = Aspose.Email.MailMessage.Load(inputFile, new EmlLoadOptions());

                if (Program.outputType == "eml" || Program.outputType == "emlx")
                {
                    mailMessage.Save(outputFile, Aspose.Email.SaveOptions.DefaultEml);
                }
                else if (Program.outputType == "msg")
                {
                    mailMessage.Save(outputFile, Aspose.Email.SaveOptions.DefaultMsg); 
                }
                else if (Program.outputType == "html")
                {
                    SaveHTML(mailMessage, outputFile);
                }
                else if (Program.outputType == "mhtml")
                {
                    SaveMHTML(mailMessage, outputFile);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Picks HtmlBody, then HtmlBodyText if that is blank, then Body; an exception during the
        /// choice keeps the last value assigned. FileMode.Create overwrites an existing file, and
        /// the chosen text is written followed by a newline.
        /// </summary>
        private void SaveHTML(Aspose.Email.MailMessage mailMessage, string fileName)
        {
            try
            {
                string main_message = string.Empty;
                try
                {
                    main_message = mailMessage.HtmlBody;
                    if (main_message.Trim() == string.Empty)
                    {
                        main_message = mailMessage.HtmlBodyText;
                    }
                    if (main_message.Trim() == string.Empty)
                    {
                        main_message = mailMessage.Body;
                    }
                }
                catch
                {
                }

                FileStream newFile = new FileStream(fileName, FileMode.Create);
                StreamWriter newwriter = new StreamWriter(newFile);
                newwriter.WriteLine(main_message);

                newwriter.Close();
                newFile.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the message as MHTML with the library's default MHTML options; failures are
        /// swallowed.
        /// </summary>
        private void SaveMHTML(Aspose.Email.MailMessage mailMessage, string fileName)
        {
            try
            {
                mailMessage.Save(fileName, Aspose.Email.SaveOptions.DefaultMhtml);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Does up to three steps in one call, chosen by flags and always in this order: isStart
        /// opens outPath into the shared field, a non-null message is written to whatever writer
        /// points at, and isEnd disposes that writer. Callers use one start call, then write calls,
        /// then one end call per file. Each step has its own catch, so a failed write does not stop
        /// the close.
        /// </summary>
        private void Create_MBOX_From_EML_Multiple(string outPath, Aspose.Email.MailMessage mailMessage, bool isStart, bool isEnd)
        {
            try
            {
                if (isStart == true)
                {
                    // isStart replaces the shared writer reference with a new writer, which
                    // replaces an existing outPath. If it cannot be created, the field stays null
                    // and writes fall into the catch below.
                    writer = null;

                    try
                    {
                        writer = new MboxrdStorageWriter(outPath, false);
                    }
                    catch
                    {
                    }
                }

                try
                {
                    if (mailMessage != null)
                    {
                        writer.WriteMessage(mailMessage);
                    }
                }
                catch
                {
                }

                if (isEnd == true)
                {
                    try
                    {
                        writer.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same steps as the multiple version on the same writer field. StartCreating opens it with
        /// outputLocation before the folder loop and closes it after, and BindAllGrid writes every
        /// message in between, so all folders share one file.
        /// </summary>
        private void Create_MBOX_From_EML_Single(string outPath, Aspose.Email.MailMessage mailMessage, bool isStart, bool isEnd)
        {
            try
            {
                if (isStart == true)
                {
                    writer = null;

                    try
                    {
                        writer = new MboxrdStorageWriter(outPath, false);
                    }
                    catch
                    {
                    }
                }

                try
                {
                    if (mailMessage != null)
                    {
                        writer.WriteMessage(mailMessage);
                    }
                }
                catch
                {
                }

                if (isEnd == true)
                {
                    try
                    {
                        writer.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }
    }
}
