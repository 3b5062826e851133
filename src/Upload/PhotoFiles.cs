using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using Upload;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Upload
{
	//-- Photo File collection
	public partial class PhotoFiles : List<PhotoFile>, IDisposable
	{
		private DirectoryInfo _tmpdir;
		private Thread _thread;
		private AutoResetEvent _wait;
		private int _limit;
		private bool _rotate;
		private int _done;
		
		//-- Constructor

		public PhotoFiles(DirectoryInfo tmpdir)
		{
			_tmpdir = tmpdir;
		}

		//-- Dispose

		~PhotoFiles()
		{
			Dispose(false);
		}
		//--
		private void dispose()
		{
			_Done();
		}

		//--
		private void _Done()
		{
			Thread t = null;

			if(_thread!=null) {
				t = _thread;
				_thread = null;
				// The field is cleared before joining so a second call does not join again.
				t.Join();
			}
		}

		//-- Worker thread: prepares the photos in order
		private void Execute()
		{
			for(int i = 0; i < this.Count; i++) {
				this[i].Prepare(_tmpdir, _limit, _rotate);
				Monitor.Enter(this);
				try {
					_done++;
					_wait.Set();
				} finally {
					Monitor.Exit(this);
				}
			}
		}

		//-- Public Services

		public PhotoFile Safe(int index)
		{
			while(_thread!=null) {
				Monitor.Enter(this);
				try {
					// Once all items are done or the worker has exited, the thread is joined and
					// cleared so later calls return immediately.
					if(_done==this.Count || !_thread.IsAlive) {
						_thread.Join();
						_thread = null;
						break;
					}
					if(index < _done) break;
					// Reset under the lock, then wait outside it, so the worker can take the lock
					// to advance _done and signal.
					_wait.Reset();
				} finally {
					Monitor.Exit(this);
				}
				_wait.WaitOne();
			}
			return this[index];
		}

		public void Prepare(int limit, bool rotate)
		{
			// Does nothing while a preparation run is active or the list is empty; a second call
			// cannot restart a running one.
			if(_thread==null && this.Count!=0) {
				_limit = limit;
				_rotate = rotate;
				_done = 0;
				_wait = new AutoResetEvent(false);
				_thread = new Thread(Execute);
				// Background, so an unfinished preparation does not keep the process alive at
				// exit.
				_thread.IsBackground = true;
				_thread.Start();
			}
		}

		//--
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
				_Done();
			}
		}
		//--
		public void Dispose()
		{
			Dispose(true);
			// Yes, we have done it!
			// Tell the garbage collector not to invoke the destructor
			GC.SuppressFinalize(this);
		}
	}
}
