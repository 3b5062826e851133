/*
 * Runs `_context.Upload` on a `BackgroundWorker` that starts when the form loads. The worker
 * reports a percentage together with a photo index, and the form shows that photo's thumbnail,
 * path and position. Closing the form while the worker runs only requests cancellation. The
 * completion handler then calls `_context.Done` with the cancelled flag and closes the form, which
 * now succeeds. Worker errors are passed to `Application.OnThreadException`.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Upload.RalroTixExternalAPI;

namespace fpv7uploader_teldaria {
  /// <summary>Show the progress of a job being done in a <see cref="System.ComponentModel.BackgroundWorker"/>.</summary>
  public class ProgressForm : Form {
    private UploadContext _context;
    private string _pathname;
    private string _imagecount;
    private Label PathName;
    private ProgressBar ProgressBar;
    private Label ImageCount;
    private Button Stop;
    private PictureBox thumbPicture;
    private System.ComponentModel.BackgroundWorker Job;
    private System.ComponentModel.Container components;

    public ProgressForm(UploadContext context) {
      _context = context;
      _pathname = string.Empty;
      try {
        InitializeComponent();
        PathName.Text = string.Empty;
        // The designer text of `ImageCount` is kept as a format string. Later it receives the
        // 1-based photo number and the total count.
        _imagecount = ImageCount.Text;
        ImageCount.Text = string.Empty;
      }
      catch {
        Dispose(true);
        throw;
      }
    }

    /// <summary>Clean up any resources being used.</summary>
    /// <param name="disposing"><see langword="true"/> if managed resources should be disposed; otherwise, <see langword="false"/>.</param>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        try {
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
      this.PathName = new System.Windows.Forms.Label();
      this.ProgressBar = new System.Windows.Forms.ProgressBar();
      this.ImageCount = new System.Windows.Forms.Label();
      this.Stop = new System.Windows.Forms.Button();
      this.Job = new System.ComponentModel.BackgroundWorker();
      this.thumbPicture = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(this.thumbPicture)).BeginInit();
      this.SuspendLayout();
      // 
      // PathName
      // 
      resources.ApplyResources(this.PathName, "PathName");
      this.PathName.BackColor = System.Drawing.Color.Transparent;
      this.PathName.Name = "PathName";
      this.PathName.Paint += new System.Windows.Forms.PaintEventHandler(this.PathName_Paint);
      // 
      // ProgressBar
      // 
      resources.ApplyResources(this.ProgressBar, "ProgressBar");
      this.ProgressBar.Name = "ProgressBar";
      // 
      // ImageCount
      // 
      resources.ApplyResources(this.ImageCount, "ImageCount");
      this.ImageCount.BackColor = System.Drawing.Color.Transparent;
      this.ImageCount.Name = "ImageCount";
      // 
      // Stop
      // 
      resources.ApplyResources(this.Stop, "Stop");
      this.Stop.Cursor = System.Windows.Forms.Cursors.Default;
      this.Stop.Name = "Stop";
      this.Stop.UseVisualStyleBackColor = true;
      this.Stop.Click += new System.EventHandler(this.CancelButton_Click);
      // 
      // Job
      // 
      this.Job.WorkerReportsProgress = true;
      this.Job.WorkerSupportsCancellation = true;
      this.Job.DoWork += new System.ComponentModel.DoWorkEventHandler(this.Job_DoWork);
      this.Job.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.Job_Completed);
      this.Job.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.Job_ProgressChanged);
      // 
      // thumbPicture
      // 
      resources.ApplyResources(this.thumbPicture, "thumbPicture");
      this.thumbPicture.BackColor = System.Drawing.Color.Transparent;
      this.thumbPicture.Name = "thumbPicture";
      this.thumbPicture.TabStop = false;
      // 
      // ProgressForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.thumbPicture);
      this.Controls.Add(this.Stop);
      this.Controls.Add(this.ProgressBar);
      this.Controls.Add(this.ImageCount);
      this.Controls.Add(this.PathName);
      this.Cursor = System.Windows.Forms.Cursors.Default;
      this.DoubleBuffered = true;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ProgressForm";
      this.Load += new System.EventHandler(this.Form_Load);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_Closing);
      ((System.ComponentModel.ISupportInitialize)(this.thumbPicture)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private void Form_Load(object sender, EventArgs e) {
      // The upload starts only once the form is loaded. `DoWork` runs away from the UI thread.
      Job.RunWorkerAsync();
    }

    private void PathName_Paint(object sender, PaintEventArgs e) {
      // Draw the path with an ellipsis in the middle so that the file name stays visible.
      Label control = (Label)sender;
      using (SolidBrush foregroundBrush = new SolidBrush(control.ForeColor)) {
        using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap)) {
          format.Trimming = StringTrimming.EllipsisPath;
          format.Alignment = StringAlignment.Near;
          format.LineAlignment = StringAlignment.Center;
          e.Graphics.DrawString(_pathname, control.Font, foregroundBrush, control.ClientRectangle, format);
        }
      }
    }

    private void CancelButton_Click(object sender, EventArgs e) {
      Close();
    }

    private void Form_Closing(object sender, FormClosingEventArgs e) {
      // While the worker is busy, the close is vetoed and only cancellation is requested.
      // `Job_Completed` calls `Close` again once `IsBusy` is false, and that close goes through.
      // Pressing Stop again just repeats the request.
      if (Job.IsBusy) {
        Job.CancelAsync();
        e.Cancel = true;
      }
    }

    private void Job_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
      // A false result from `Upload` marks the run as cancelled, so `e.Cancelled` reaches
      // `_context.Done` as true.
      if (!_context.Upload(Job)) e.Cancel = true;
    }

    private void Job_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
      ProgressBar.Value = e.ProgressPercentage;
      // `UserState` must be a boxed int holding a zero-based index into `Photos`. For example,
      // index 0 of 5 photos displays number 1 of 5.
      int index = (int)e.UserState;
      Upload.PhotoFile photo = _context.Photos[index];
      index++;
      thumbPicture.Image = photo.Thumbnail;
      _pathname = photo.FileName;
      // Needed because the label's `Text` doesn't change, so nothing else would repaint it with
      // the new path.
      PathName.Invalidate();
      ImageCount.Text = string.Format(_imagecount, index, _context.Photos.Count);
    }

    private void Job_Completed(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
      // A worker failure is handed to Context_ThreadException, which reports it and exits, so Done
      // is never called; Mono drops what a completion handler throws, so it is not left to propagate.
      try {
        if (e.Error != null) throw e.Error;
        _context.Done(e.Cancelled);
        Close();
      }
      catch (Exception error) {
        Application.OnThreadException(error);
      }
    }
  }
}
