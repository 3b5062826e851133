using System;
using System.Web;
using System.Windows.Forms;
using Upload.RalroTixExternalAPI;
using fpv7uploader_teldaria.Properties;
using c;

namespace fpv7uploader_teldaria
{
	//------------------------------------------------------------------------
	// Entry Point
	//------------------------------------------------------------------------
	static class Program
	{
		[STAThread]
		static void Main(String[] args)
		{
			Service service = new Service();
			UploadContext context = null;

			service.URL = Settings.Default.URL;
			service.WebPage = Settings.Default.WebPage;
			service.Keys = HttpUtility.ParseQueryString(Settings.Default.Keys);
			// A remembered account signs in while the splash screen is up.
			context = new UploadContext(service, args, GetAccount() != null);
			try {
				Application.Run(context);
			} finally {
				context.Dispose();
			}
		}

		//-- Remembered account

		// { email, password }, or null when none is remembered
		public static String[] GetAccount()
		{
			String account = Crypto.Decrypt(Settings.Default.Account);

			return (account.Length == 0) ? null : account.Split(new char[] { '\n' }, 2);
		}

		// Kept encrypted in the user's settings until the next start; null forgets it
		public static void SetAccount(String[] account)
		{
			Settings.Default.Account = (account == null) ? String.Empty : Crypto.Encrypt(String.Join("\n", account));
			Settings.Default.Save();
		}
	}
}
