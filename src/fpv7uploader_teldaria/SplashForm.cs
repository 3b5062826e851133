/*
 * Borderless splash screen that, once shown, runs the context's Prepare on a BackgroundWorker and
 * closes when that work ends, so the context can pick the next form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Upload;
using System.Resources;
using Upload.RalroTixExternalAPI;

namespace fpv7uploader_teldaria
{
	//------------------------------------------------------------------------
	// Splash Form
	//------------------------------------------------------------------------
	public class SplashForm : Form
	{
		UploadContext _context;
		
		public SplashForm(UploadContext context)
		{
			_context = context;
			try
			{
				InitializeComponent();
			}
			catch
			{
				// If the layout fails, the base form is still released before the exception is
				// rethrown.
				base.Dispose(true);
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing) {
				try {
					dispose();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}

		private void dispose()
		{
			if(components != null)
				components.Dispose();

		 }

		private void InitializeComponent()
		{
			
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SplashForm));
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.Job = new System.ComponentModel.BackgroundWorker();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.label1.UseWaitCursor = true;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			this.pictureBox1.UseWaitCursor = true;
			// 
			// Job
			// 
			this.Job.DoWork += new DoWorkEventHandler(this.Job_DoWork);
			this.Job.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.Job_Completed);
			// 
			// SplashForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.UseWaitCursor = true;
			this.Shown += new System.EventHandler(this.Form_Shown);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		//-- Form Event handler

		private void Form_Shown(object sender, EventArgs e)
		{
			// Started from Shown so the splash is already on screen while the photos are collected
			// and any login runs.
			Job.RunWorkerAsync();
		}

		//-- Worker Event Handler

		private void Job_DoWork(object sender, DoWorkEventArgs e)
		{
			// Job_Completed does not look at Cancelled, so the form closes either way.
			if(!_context.Prepare(Job))
				e.Cancel = true;
		}

		private void Job_Completed(object sender, RunWorkerCompletedEventArgs e)
		{
			// Handed to Context_ThreadException, which reports it and exits; Mono drops what a
			// completion handler throws, so it is not left to propagate.
			try {
				if(e.Error!=null)
					throw e.Error;
				Close();
			} catch(Exception error) {
				Application.OnThreadException(error);
			}
		}

		private System.ComponentModel.BackgroundWorker Job;
		private PictureBox pictureBox1;
		private Container components= null;
		private Label label1;
	}
}
