using System.Windows.Forms;

namespace DOCXMigrator
{
    partial class MainWindow
    {
        internal ListBox lstFiles = new ListBox();
        internal Button btnAddFiles = new Button();
        internal TextBox txtOutputFolder = new TextBox();
        internal Button btnBrowse = new Button();
        internal ComboBox cmbFormat = new ComboBox();
        internal TextBox txtEmailAddress = new TextBox();
        internal CheckBox chkRemoveEmptyPages = new CheckBox();
        internal Button btnConvert = new Button();
        internal Label lblStatus = new Label();

        private void InitializeComponent()
        {
            this.Text = "ePUB Converter Wizard";
            this.ClientSize = new System.Drawing.Size(560, 360);

            lstFiles.SetBounds(12, 12, 420, 150);
            btnAddFiles.SetBounds(440, 12, 108, 26);
            btnAddFiles.Text = "Add ePUB files...";
            btnAddFiles.Click += btnAddFiles_Click;

            Label lblOutputFolder = new Label();
            lblOutputFolder.SetBounds(12, 178, 100, 20);
            lblOutputFolder.Text = "Output folder:";
            txtOutputFolder.SetBounds(120, 175, 312, 24);
            btnBrowse.SetBounds(440, 174, 108, 26);
            btnBrowse.Text = "Browse...";
            btnBrowse.Click += btnBrowse_Click;

            Label lblFormat = new Label();
            lblFormat.SetBounds(12, 212, 100, 20);
            lblFormat.Text = "Output format:";
            cmbFormat.SetBounds(120, 209, 160, 24);
            cmbFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbFormat.Items.AddRange(new object[] { "PDF", "HTML", "Text", "RTF", "EML", "MSG", "PST", "XPS", "MHTML", "EMF", "OpenXPS", "PNG", "TIFF", "GIF", "BMP", "WEBP", "DOC", "DOCX" });
            cmbFormat.SelectedIndex = 0;

            Label lblEmailAddress = new Label();
            lblEmailAddress.SetBounds(12, 246, 100, 20);
            lblEmailAddress.Text = "Sender e-mail:";
            txtEmailAddress.SetBounds(120, 243, 312, 24);

            chkRemoveEmptyPages.SetBounds(12, 278, 200, 24);
            chkRemoveEmptyPages.Text = "Remove empty pages";
            chkRemoveEmptyPages.CheckedChanged += chkRemoveEmptyPages_CheckedChanged;

            btnConvert.SetBounds(440, 312, 108, 30);
            btnConvert.Text = "Convert";
            btnConvert.Click += btnConvert_Click;
            lblStatus.SetBounds(12, 318, 420, 40);

            this.Controls.AddRange(new Control[] { lstFiles, btnAddFiles, lblOutputFolder, txtOutputFolder, btnBrowse, lblFormat, cmbFormat, lblEmailAddress, txtEmailAddress, chkRemoveEmptyPages, btnConvert, lblStatus });
        }
    }
}
