using System;
using Upload;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Upload
{
	//-- Photo File Item
	public partial class PhotoFile : IDisposable
	{
		private FileInfo _finfo;						// fileinfo object
		private String _path;							// full name
		private String _tmp;							// rotated photo file (if auto-rotation is applied)
		private Image _tn;								// preview thumbnail
		private Exception _error;						// load error

		private const int THUMBNAIL = 120;				// longer side of the thumbnail
		private const int ORIENTATION = 0x0112;			// EXIF orientation tag
		// Turns a photo upright, indexed by its EXIF orientation (1 to 8)
		private static readonly RotateFlipType[] _upright = {
			RotateFlipType.RotateNoneFlipNone, RotateFlipType.RotateNoneFlipNone, RotateFlipType.RotateNoneFlipX,
			RotateFlipType.Rotate180FlipNone, RotateFlipType.RotateNoneFlipY, RotateFlipType.Rotate90FlipX,
			RotateFlipType.Rotate90FlipNone, RotateFlipType.Rotate270FlipX, RotateFlipType.Rotate270FlipNone };

		/// <summary>
		/// Picks a free name for the prepared copy in tmpdir, always with a ".jpg" extension. If
		/// "a.jpg" exists it tries "a$1.jpg", then "a$2.jpg", and so on.
		/// </summary>
		private String MakeTmpFileName(DirectoryInfo tmpdir)
		{
			String name = null;							// filename in temporary directory
			String tmpname = null;						// rotated image file
			String path = null;							// full path in temporary directory
			int seq;

			name = Path.GetFileNameWithoutExtension(_path);
			tmpname = name+".jpg";
			seq = 1;
			for(;;seq++) {
				path = Path.Combine(tmpdir.FullName, tmpname);
				// Only checks existence; another file created between this test and its use is not
				// prevented.
				if(!System.IO.File.Exists(path)) {
					return path;
				}
				tmpname = name + String.Format("${0}",seq) + ".jpg";
			}
		}

		// Copy of image scaled so that its longer side is at most limit
		private static Bitmap Scaled(Image image, int limit)
		{
			double scale = Math.Min(1.0, (double)limit / Math.Max(image.Width, image.Height));

			return new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
		}

		//-- Constructor
		public PhotoFile(String src)
		{
			// FullName resolves a relative src against the current directory at construction time.
			_finfo = new FileInfo(src);
			_path = _finfo.FullName;
		}

		//-- Public Services

		// Test if file is in JPEG format
		public static bool Avail(String fileName)
		{
			BinaryReader reader = null;
			FileInfo info = null;

			info = new System.IO.FileInfo(fileName);
			// The extension test is case-insensitive but accepts only ".jpg", not ".jpeg".
			if(info.Exists && info.Extension.ToLower()==".jpg") {
				reader = new BinaryReader(info.OpenRead());
				try {
					// Requires the two-byte JPEG start-of-image marker; a shorter file is not JPEG.
					return (info.Length >= 2 && reader.ReadByte()==0xFF && reader.ReadByte()==0xD8);
				}
				finally {
					reader.Close();
				}
			}
			return false;
		}


		// Make the thumbnail and the upload copy; a failure is kept in Error
		public void Prepare(DirectoryInfo tmpdir, int limit, bool rotate)
		{
			Image image = null;
			Bitmap copy = null;
			int orientation;

			try {
				image = Image.FromFile(_path);
				if(rotate && Array.IndexOf(image.PropertyIdList, ORIENTATION) >= 0) {
					orientation = BitConverter.ToUInt16(image.GetPropertyItem(ORIENTATION).Value, 0);
					if(orientation < _upright.Length)
						image.RotateFlip(_upright[orientation]);
				}
				copy = Scaled(image, limit);
				_tmp = MakeTmpFileName(tmpdir);
				copy.Save(_tmp, ImageFormat.Jpeg);
				_tn = Scaled(image, THUMBNAIL);
			}
			catch(Exception e) {
				_error = e;
			}
			finally {
				if(copy != null) copy.Dispose();
				if(image != null) image.Dispose();
			}
		}


		//-- Public Properties

		// File Status
		public FileInfo File
		{
			get
			{
				return _finfo;
			}
		}
		// File Path Name
		public String FileName
		{
			get
			{
				return _path;
			}
		}
		// Prepared copy to upload
		public String TmpFileName
		{
			get
			{
				return _tmp;
			}
		}
		// Thumbnail
		public Image Thumbnail
		{
			get
			{
				return _tn;
			}
			set
			{
				_tn = value;
			}
		}
		// Error
		public Exception Error
		{
			get
			{
				return _error;
			}
			set
			{
				_error = value;
			}
		}


		//-- Finalize
		~PhotoFile()
		{
			// Finalizer path: _Done runs here too, so it must not touch other managed objects that
			// may already be finalized.
			Dispose(false);
		}
		//--
		private void _Done()
		{
			if(_tn != null) {
				_tn.Dispose();
				_tn = null;
			}
			if(_tmp != null) {
				System.IO.File.Delete(_tmp);
				_tmp = null;
			}
		}
		// Real Dispose
		private void dispose()
		{
			_Done();
		}
		// Explicit Dispose called by application code
		// Clean everything, also managedresources
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
				// destructor was called explicitly
				// release everything that won't be used anymore
				dispose();
			else {
				// this method hasn't been called by the user's code.
				// That mean the garbage collectore is active and it was
				// called by it.
				// release only unmanaged resources held by this object!
				_Done();
			}
		}
		// Explicit Dispose called by application code
		public void Dispose()
		{
			// Both paths end in _Done; the flag only selects the comment-level distinction.
			Dispose(true);
			// Yes, we have done it!
			// Tell the garbage collector not to invoke the destructor
			GC.SuppressFinalize(this);
		}
	}
}
