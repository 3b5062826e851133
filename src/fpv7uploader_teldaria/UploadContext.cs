/*
 * Drives the uploader as a chain of forms: splash, then sign-in when no session exists, then album
 * choice, then progress. Form_Closed picks each next form from the session and the chosen album,
 * and Context_Idle shows it. The splash worker calls Prepare to gather JPEG arguments and
 * optionally sign in. The album form calls Prepare(album, limit) to start background scaling, and
 * the progress worker calls Upload to send each prepared copy. Any unhandled thread exception
 * shows a message and ends the application.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Upload;
using System.IO;
using Upload.RalroTixExternalAPI;
using fpv7uploader_teldaria.Properties;

namespace fpv7uploader_teldaria
{
	//------------------------------------------------------------------------
	// Application Context
	//------------------------------------------------------------------------
	public partial class UploadContext : ApplicationContext
	{
		/// <summary>
		/// Thrown by Confirm when the user answers No; Error.Show displays nothing for it.
		/// </summary>
		public class UserCancelled : ApplicationException
		{
			public UserCancelled()
				: base()
			{
			}
		}

		public class Error : ApplicationException
		{
			static private void _show(String msg)
			{
				// An empty message or a missing resource falls back to the generic unknown-error
				// text.
				if(String.IsNullOrEmpty(msg))
					msg = Localized("ErrMsg_Unknown");
				MessageBox.Show(msg, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			public Error(String id, object arg)
				: base(Localized(id,arg)) 
			{
			}
			public Error(String id)
				: base(Localized(id))
			{
			}
			static public void Show(Exception e)
			{
				if(!(e is UserCancelled))
					_show(e.Message);
			}
			static public void Show(String id)
			{
				_show(Localized(id));
			}
			static public void Throw(String id, object arg)
			{
				throw new Error(id, arg);
			}
			static public void Throw(String id)
			{
				throw new Error(id);
			}
		}


		//-- Private Members
		private Service _service;
		private String[] _args;						// upload album & photos from
		private DirectoryInfo _tmpdir;				// temporary thumbnail image directory
		private PhotoFiles _photos;					// upload photo files
		private bool _autoLogin;					// login automaticaly
		private Session _session;					// session object
		private Album[] _albums;					// albums owned by the session
		private Album _uploadAlbum;					// upload to this album
		private int _limit;							// upload limitation

		//-- Constructor
		public UploadContext(Service service, String[] args, bool autoLogin)
		{
			_service = service;
			_args = args;
			_autoLogin = autoLogin;
			try
			{
				// Hooked before any form exists, so exceptions raised on the UI thread end in
				// Context_ThreadException, including those that SplashForm passes on.
				Application.ThreadException += Context_ThreadException;
				MainForm = new SplashForm(this);
				MainForm.Closed += Form_Closed;
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}
		//--
		private void dispose()
		{
			_Done();
		}
		//--
		private void _Done()
		{
			// The worker is joined before the photos delete their copies from the temporary folder.
			if(_photos != null) {
				_photos.Dispose();
				foreach(PhotoFile photo in _photos)
					photo.Dispose();
				_photos = null;
			}
			if(_session != null) {
				_session.Dispose();
				_session = null;
			}
			if(_tmpdir != null) {
				// The delete is recursive, so any files still in the folder are removed with it.
				_tmpdir.Delete(true);
				_tmpdir = null;
			}
		}
		//--
		protected override void Dispose(bool disposing)
		{
			if(disposing)
				// destructor was called explicitly
				// release everything that won't be used anymore
				try {
					dispose();
				} finally {
					base.Dispose(true);
				}
			else 
				try {
					_Done();
				} finally {
					base.Dispose(false);
				}
		}



		//-- Form Event Handlers

		private void Form_Closed(Object sender, EventArgs e)
		{
			// Cleared first, so a closed form with no following step leaves it null and the thread
			// exits.
			MainForm = null;

			if(sender is SplashForm) {
				if(_session != null)
					MainForm = new AlbumForm(this);
				else
					MainForm = new SigninForm(this, Program.GetAccount());
			} else if(sender is SigninForm) {
				if(_session != null)
					MainForm = new AlbumForm(this);
			} else if(sender is AlbumForm) {
				// Closing the album form without a chosen album ends the app. A closed
				// ProgressForm matches no branch and also ends it.
				if(_uploadAlbum != null)
					MainForm = new ProgressForm(this);
			}

			// The next form is shown on the next idle pass, after this Closed handler has
			// returned.
			if(MainForm != null)	
				Application.Idle += Context_Idle;
			else
				ExitThread();
		}

		private void Context_Idle(Object sender, EventArgs e)
		{
			Application.Idle -= Context_Idle;
			if(MainForm != null) {
				MainForm.Closed += Form_Closed;
				MainForm.Show();
			}
		}

		private void Context_ThreadException(Object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			// For UserCancelled the application exits without a message.
			Error.Show(e.Exception);
			ExitThread();
		}


		//-- Public Services

		// Run by the splash screen's worker
		public bool Prepare(BackgroundWorker worker)
		{
			String[] account = null;

			// A randomly named folder under the user's temp path holds every prepared copy and is
			// deleted in _Done.
			_tmpdir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
			_photos = new PhotoFiles(_tmpdir);
			// Files that are not JPEG photos are left out.
			foreach(String arg in _args) {
				if(PhotoFile.Avail(arg))
					_photos.Add(new PhotoFile(arg));
			}
			// The exception reaches SplashForm's Job_Completed as e.Error, and from there goes to
			// Context_ThreadException.
			if(_photos.Count == 0)
				Error.Throw("ErrMsg_NoPhoto");

			// A refused remembered account leaves no session, so the sign-in form opens with it.
			if(_autoLogin) {
				account = Program.GetAccount();
				_session = Session.with(_service, account[0], account[1]);
			}
			// Only true is returned; failures leave as exceptions.
			return true;
		}

		// Run by the progress form's worker; false when the user stopped it
		public bool Upload(BackgroundWorker worker)
		{
			PhotoFile photo = null;

			for(int i = 0; i < _photos.Count; i++) {
				if(worker.CancellationPending)
					return false;
				// Safe blocks until the worker has prepared photo i. Progress counts photos begun:
				// with 4 photos, i = 0 reports 25 and i = 3 reports 100. Answering No to Confirm
				// throws UserCancelled out of the worker.
				photo = _photos.Safe(i);
				// The progress form shows the photo whose index is the user state.
				worker.ReportProgress(((i + 1) * 100) / _photos.Count, i);
				// A photo that could not be prepared is skipped only when the user agrees.
				if(photo.Error != null)
					Confirm("ConfirmMsg_PhotoError");
				else
					_session.UploadImage(_uploadAlbum.ID, photo.File.Name, new FileInfo(photo.TmpFileName));
			}
			return true;
		}
		
		public void Prepare(String album, int limit)
		{

			// Searches the cached albums from the end for an exact name. With albums A and B and
			// the name C, n goes 1, 0 and ends at -1, so a new album is created. If Albums was
			// never read, the cache is null and an album is always created.
			int n = (_albums == null) ? 0 : _albums.Length;
			while(n-- != 0 && _albums[n].Name != album);
			_uploadAlbum = ((n < 0) ? _session.CreateAlbum(album) : _albums[n]);

			// limit caps the longer side of each upload copy, and rotation is off. A call made
			// while preparation is running is ignored.
			_photos.Prepare(limit, false);
		}
						
		public bool Login(String user, String passwd, bool remember)
		{
			String[] account = null;

			_session = Session.with(_service, user, passwd);

			if(_session != null) {
				account = new String[] { user, passwd };
				// Without remember, null is passed instead of the account.
				Program.SetAccount(remember ? account : null);
					
			} else
				Error.Show("ErrMsg_LoginError");

			return _session != null;
		}

		public void Done(bool cancelled)
		{

			if(!cancelled) {
				MainForm.Visible = false;
				MessageBox.Show(Localized("InfoMsg_UploadDone"), "INFOMATION", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				_session.OpenAlbum(_uploadAlbum.ID);
				_session.ReleaseToken();
			}
		}

		//-- Properties

		public PhotoFiles Photos
		{
			get
			{
				return _photos;
			}
		}
		public Album[] Albums
		{
			get
			{
				// Fetched once and then cached; without a session an empty list is kept.
				if(_albums == null)
					_albums = (_session != null ? _session.GetAlbums() : new Album[] { });
				return _albums;
			}
		}
		public Service Host
		{
			get
			{
				return _service;
			}
		}


		//-- Class Methods

		public static String Localized(String id)
		{
			return Resources.ResourceManager.GetString(id);
		}

		public static String Property(String id)
		{
			return (String)Settings.Default[id];
		}
		
		public static String Localized(String id, object arg1, object arg2, object arg3)
		{
			return String.Format(Localized(id), arg1, arg2, arg3);
		}

		public static String Localized(String id, object arg1, object arg2)
		{
			return String.Format(Localized(id), arg1, arg2);
		}
		public static String Localized(String id, object arg)
		{
			return String.Format(Localized(id), arg);
		}
		public static void Confirm(String id)
		{
			// Only No throws; Yes returns and the caller goes on.
			if(MessageBox.Show(Localized(id), "WARNING", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) {
				throw new UserCancelled();
			}
		}

	}

}
