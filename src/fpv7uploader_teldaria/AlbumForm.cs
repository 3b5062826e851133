/*
 * Dialog that asks for an album name and an image size before an upload. When loaded, it lists the
 * names of the context's existing albums and proposes a new name built from the current time.
 * Picking an existing album shows that album's details; typing a name clears them and enables
 * Upload only for a non-blank name. Upload turns the checked radio button into a size and hands
 * name and size to `_context.Prepare`. Cancel closes without calling `Prepare`.
 */
using System;
using Upload.RalroTixExternalAPI;
using System.Drawing;
using System.Windows.Forms;

namespace fpv7uploader_teldaria {
  /// <summary>A form with text boxes for user supplied information.</summary>
  /// <remarks>
  /// <para>If the user cancels this dialog, the <see cref="Album"/> won't be created.</para>
  /// </remarks>
  public class AlbumForm : Form {
    private UploadContext _context;
    private Album[] _albums;
    private Label label1;
    private Label label2;
    private Label NumImages;
    private TextBox Description;
    private Button Upload;
    private Button Cancel;
    private ComboBox AlbumName;
    private Panel Quality;
    private RadioButton Quality1;
    private RadioButton Quality2;
    private RadioButton Quality3;
    private System.ComponentModel.IContainer components;

    public AlbumForm(UploadContext context) {
      _context = context;
      try {
        InitializeComponent();
        NumImages.Text = UploadContext.Localized("ALBUM_FORM_TITLE", context.Photos.Count);
        // Integer arithmetic scaled to the font: a FontHeight of 15 gives 600 / 15 + 6 = 46, and
        // 12 gives 480 / 15 + 6 = 38.
        Description.Height = (FontHeight * 40) / 15 + 6;
      }
      catch {
        // Releases whatever `InitializeComponent` already built, then rethrows the same exception
        // to the caller.
        Dispose(true);
        throw;
      }
    }

    /// <summary>Clean up any resources being used.</summary>
    /// <param name="disposing"><see langword="true"/> if managed resources should be disposed; otherwise, <see langword="false"/>.</param>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        try {
          // The `finally` makes sure the base form is disposed even if disposing the components
          // throws.
          if (components != null) components.Dispose();
        }
        finally {
          base.Dispose(disposing);
        }
      }
      else base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlbumForm));
      this.NumImages = new System.Windows.Forms.Label();
      this.Description = new System.Windows.Forms.TextBox();
      this.Upload = new System.Windows.Forms.Button();
      this.Cancel = new System.Windows.Forms.Button();
      this.AlbumName = new System.Windows.Forms.ComboBox();
      this.Quality1 = new System.Windows.Forms.RadioButton();
      this.Quality2 = new System.Windows.Forms.RadioButton();
      this.Quality3 = new System.Windows.Forms.RadioButton();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.Quality = new System.Windows.Forms.Panel();
      this.Quality.SuspendLayout();
      this.SuspendLayout();
      // 
      // NumImages
      // 
      resources.ApplyResources(this.NumImages, "NumImages");
      this.NumImages.BackColor = System.Drawing.Color.Transparent;
      this.NumImages.Name = "NumImages";
      // 
      // Description
      // 
      resources.ApplyResources(this.Description, "Description");
      this.Description.BackColor = System.Drawing.Color.White;
      this.Description.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.Description.Cursor = System.Windows.Forms.Cursors.Default;
      this.Description.Name = "Description";
      this.Description.ReadOnly = true;
      this.Description.TabStop = false;
      // 
      // Upload
      // 
      resources.ApplyResources(this.Upload, "Upload");
      this.Upload.Name = "Upload";
      this.Upload.UseVisualStyleBackColor = true;
      this.Upload.Click += new System.EventHandler(this.Upload_Click);
      // 
      // Cancel
      // 
      resources.ApplyResources(this.Cancel, "Cancel");
      this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Cancel.Name = "Cancel";
      this.Cancel.UseVisualStyleBackColor = true;
      this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
      // 
      // AlbumName
      // 
      resources.ApplyResources(this.AlbumName, "AlbumName");
      this.AlbumName.FormattingEnabled = true;
      this.AlbumName.Name = "AlbumName";
      this.AlbumName.SelectedIndexChanged += new System.EventHandler(this.AlbumName_SelectedIndexChanged);
      this.AlbumName.TextUpdate += new System.EventHandler(this.AlbumName_TextUpdate);
      // 
      // Quality1
      // 
      resources.ApplyResources(this.Quality1, "Quality1");
      this.Quality1.BackColor = System.Drawing.Color.Transparent;
      this.Quality1.Name = "Quality1";
      this.Quality1.UseVisualStyleBackColor = false;
      // 
      // Quality2
      // 
      resources.ApplyResources(this.Quality2, "Quality2");
      this.Quality2.BackColor = System.Drawing.Color.Transparent;
      this.Quality2.Checked = true;
      this.Quality2.Name = "Quality2";
      this.Quality2.TabStop = true;
      this.Quality2.UseVisualStyleBackColor = false;
      // 
      // Quality3
      // 
      resources.ApplyResources(this.Quality3, "Quality3");
      this.Quality3.BackColor = System.Drawing.Color.Transparent;
      this.Quality3.Name = "Quality3";
      this.Quality3.UseVisualStyleBackColor = false;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.BackColor = System.Drawing.Color.Transparent;
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.BackColor = System.Drawing.Color.Transparent;
      this.label2.Name = "label2";
      // 
      // Quality
      // 
      resources.ApplyResources(this.Quality, "Quality");
      this.Quality.BackColor = System.Drawing.Color.Transparent;
      this.Quality.Controls.Add(this.Quality1);
      this.Quality.Controls.Add(this.Quality3);
      this.Quality.Controls.Add(this.Quality2);
      this.Quality.Name = "Quality";
      // 
      // AlbumForm
      // 
      this.AcceptButton = this.Upload;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.Cancel;
      this.Controls.Add(this.Quality);
      this.Controls.Add(this.AlbumName);
      this.Controls.Add(this.Cancel);
      this.Controls.Add(this.Upload);
      this.Controls.Add(this.Description);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.NumImages);
      this.DoubleBuffered = true;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AlbumForm";
      this.Load += new System.EventHandler(this.AlbumForm_Load);
      this.Quality.ResumeLayout(false);
      this.Quality.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private void AlbumForm_Load(object sender, EventArgs e) {
      // Items are added in array order, so a combo box index is also an index into `_albums`,
      // which `AlbumName_SelectedIndexChanged` relies on.
      _albums = _context.Albums;
      for (int index = 0; index < _albums.Length; index++) {
        AlbumName.Items.Add(_albums[index].Name);
      }
      AlbumName.Text = UploadContext.Localized("DEFAULT_NEW_ALBUM_NAME", DateTime.Now);
    }

    private void Upload_Click(object sender, EventArgs e) {
      // A blank or whitespace-only name is ignored and the dialog stays open.
      if (!String.IsNullOrEmpty(AlbumName.Text.Trim())) {
        int size;
        // `Quality1` gives 1096 and `Quality2` gives 1800. Anything else, including no button
        // checked, gives 4000. `Quality2` starts checked.
        if (Quality1.Checked) size = 1096;
        else size = Quality2.Checked ? 1800 : 4000;
        _context.Prepare(AlbumName.Text.Trim(), size);
        Close();
      }
    }

    private void AlbumName_SelectedIndexChanged(object sender, EventArgs e) {
      int selected = AlbumName.SelectedIndex;
      Description.Text = UploadContext.Localized("AlbumDescription", _albums[selected].Created, _albums[selected].Photos);
      Upload.Enabled = true;
    }

    private void Cancel_Click(object sender, EventArgs e) {
      Close();
    }

    private void AlbumName_TextUpdate(object sender, EventArgs e) {
      // Changing the name means we don't have an existing album.
      if (!String.IsNullOrEmpty(Description.Text)) Description.Text = string.Empty;
      Upload.Enabled = !String.IsNullOrEmpty(AlbumName.Text.Trim());
    }
  }
}
