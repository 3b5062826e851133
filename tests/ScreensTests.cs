/*
 * Builds each screen from a context prepared with one photo and no remembered account. It checks
 * that each screen has a title, a width of at least 300, and an image on the sign-in button.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using Upload.RalroTixExternalAPI;
using Xunit;

namespace fpv7uploader_teldaria.Tests {
  public class ScreensTests {
    [Fact]
    public void OpensEachScreenWithItsResources() {
      Service service = new Service { URL = "http://127.0.0.1:1/api", WebPage = "http://127.0.0.1:1/", Keys = new NameValueCollection() };
      string photo = Photos.Jpeg(Photos.Folder(), "one.jpg", 200, 100);
      using (UploadContext context = new UploadContext(service, new string[] { photo }, false)) {
        // MainForm is read only after Prepare.
        context.Prepare(new BackgroundWorker());
        Form[] screens = { context.MainForm, new SigninForm(context, null), new AlbumForm(context), new ProgressForm(context) };
        foreach (Form screen in screens) {
          Assert.NotEqual("", screen.Text);
          Assert.True(screen.ClientSize.Width >= 300);
        }
        // The sign-in button shows the first image of its ImageList stream.
        Assert.NotNull(screens[1].Controls["Signin"].BackgroundImage);
        // Starts at 1: screens[0] is the context's own MainForm, so only the three forms made here
        // are disposed.
        for (int i = 1; i < screens.Length; i++) screens[i].Dispose();
      }
    }
  }
}
