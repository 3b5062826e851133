/*
 * Runs sign-in, album listing and creation, upload and cancellation through Session and
 * UploadContext against Stubs.PhotoService on a free local port. A single Stand serves every test
 * in the class, so albums and stored files pile up across tests. Each test therefore works in an
 * album it made itself, under a fresh ID or a Guid name. Parallel runs are off because the tests
 * share that service and the user's settings.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Upload.RalroTixExternalAPI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace fpv7uploader_teldaria.Tests {
  /// <summary>Sign-in, albums and upload through the program's own classes, against the stand-in photo service.</summary>
  public class ServiceTests : IClassFixture<ServiceTests.Stand> {
    /// <summary>
    /// Made once for the whole class: it starts the service with one account and gives Service
    /// matching addresses and keys.
    /// </summary>
    public class Stand : IDisposable {
      public readonly Service Service = new Service();
      public readonly string Stored = Photos.Folder();
      public readonly string Originals = Photos.Folder();
      private readonly Stubs.PhotoService _photoService;

      public Stand() {
        // Port 0 lets the system pick a free port, which is read and released so the service can
        // bind it.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        // The keys here must equal Service.Keys below; otherwise every request gets a 403 with an
        // empty body.
        _photoService = new Stubs.PhotoService(port, Stored, "api_key=test", new string[] { "anna@example.org", "secret" });
        _photoService.Start();
        Service.URL = "http://127.0.0.1:" + port + "/api";
        Service.WebPage = "http://127.0.0.1:" + port + "/";
        Service.Keys = new NameValueCollection { { "api_key", "test" } };
      }

      public void Dispose() {
        // Closing the listener makes GetContext throw, which ends the service's request loop.
        _photoService.Stop();
      }
    }

    private readonly Stand _stand;

    public ServiceTests(Stand stand) {
      _stand = stand;
    }

    /// <summary>A context past the splash screen with two photos and a text file, signed in.</summary>
    private UploadContext SignedIn() {
      // The text file goes in with two photos; the upload test expects only the photos to be kept.
      string notes = Path.Combine(_stand.Originals, "notes.txt");
      File.WriteAllText(notes, "not a photo");
      UploadContext context = new UploadContext(_stand.Service, new string[] {
        Photos.Jpeg(_stand.Originals, "wide.jpg", 3000, 2000), Photos.Jpeg(_stand.Originals, "tall.jpg", 1000, 1500), notes }, false);
      context.Prepare(new BackgroundWorker());
      Assert.True(context.Login("anna@example.org", "secret", false));
      return context;
    }

    private static BackgroundWorker Worker() {
      // Upload reports progress and is cancelled through this worker, so it must allow both.
      return new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
    }

    private string[] StoredIn(int album) {
      // Stored files are named "album-photo-file", so this prefix matches one album only; "1-*"
      // doesn't match "11-…".
      return Directory.GetFiles(_stand.Stored, album + "-*");
    }

    [Fact]
    public void SignsInWithTheRightPasswordOnly() {
      // With a wrong password, the service answers getToken with an empty body, and no session
      // results.
      Assert.Null(Session.with(_stand.Service, "anna@example.org", "wrong"));
      using (UploadContext context = new UploadContext(_stand.Service, new string[0], false)) {
        Assert.True(context.Login("anna@example.org", "secret", false));
      }
    }

    [Fact]
    public void ListsAlbumsWithTheirFields() {
      using (Session session = Session.with(_stand.Service, "anna@example.org", "secret")) {
        // The "&" checks that the name survives escaping in the service's XML and parsing back.
        Album created = session.CreateAlbum("Trip & more");
        Album listed = session.GetAlbums().Single(album => album.ID == created.ID);
        Assert.Equal("Trip & more", listed.Name);
        Assert.False(string.IsNullOrEmpty(listed.Created));
        Assert.Equal(0, listed.Photos);
      }
    }

    [Fact]
    public void UploadsPreparedPhotosToTheAlbumOfThatName() {
      int existing;
      using (Session session = Session.with(_stand.Service, "anna@example.org", "secret")) existing = session.CreateAlbum("Existing").ID;
      using (UploadContext context = SignedIn()) {
        // Of the three files, only the two JPEGs count as photos.
        Assert.Equal(2, context.Photos.Count);
        Assert.Contains(context.Albums, album => album.ID == existing);
        // The longest side may be at most 1096 pixels.
        context.Prepare("Existing", 1096);
        Assert.True(context.Upload(Worker()));
      }
      string[] stored = StoredIn(existing);
      // The album was empty when made, so it holds exactly the two uploads.
      Assert.Equal(2, stored.Length);
      foreach (string photo in stored) {
        using (System.Drawing.Image image = System.Drawing.Image.FromFile(photo)) {
          Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
          Assert.True(Math.Max(image.Width, image.Height) <= 1096);
        }
      }
    }

    [Fact]
    public void CreatesAnAlbumForANewName() {
      string name = "New " + Guid.NewGuid();
      using (UploadContext context = SignedIn()) {
        // The Guid name matches no album yet, so Upload must create one.
        context.Prepare(name, 1800);
        Assert.True(context.Upload(Worker()));
      }
      using (Session session = Session.with(_stand.Service, "anna@example.org", "secret")) {
        Assert.Equal(2, session.GetAlbums().Single(album => album.Name == name).Photos);
      }
    }

    [Fact]
    public void StopsUploadingWhenCancelled() {
      string name = "Stopped " + Guid.NewGuid();
      BackgroundWorker worker = Worker();
      // Cancels at the first progress report; the test expects one photo stored and Upload
      // returning false.
      worker.ProgressChanged += (sender, e) => worker.CancelAsync();
      using (UploadContext context = SignedIn()) {
        context.Prepare(name, 1800);
        Assert.False(context.Upload(worker));
      }
      using (Session session = Session.with(_stand.Service, "anna@example.org", "secret")) {
        Assert.Equal(1, session.GetAlbums().Single(album => album.Name == name).Photos);
      }
    }

    [Fact]
    public void SplashSignsInWithTheRememberedAccountAndNeedsAPhoto() {
      string photo = Photos.Jpeg(_stand.Originals, "one.jpg", 200, 100);
      Program.SetAccount(new string[] { "anna@example.org", "secret" });
      // True has the splash screen sign in with the remembered account, so Albums is filled
      // without calling Login.
      using (UploadContext context = new UploadContext(_stand.Service, new string[] { photo }, true)) {
        context.Prepare(new BackgroundWorker());
        Assert.NotEmpty(context.Albums);
      }
      // Forgets the account so later tests and runs start without one.
      Program.SetAccount(null);
      using (UploadContext context = new UploadContext(_stand.Service, new string[] { Path.Combine(_stand.Originals, "none.jpg") }, false)) {
        // With only a file that doesn't exist, Prepare throws UploadContext.Error.
        Assert.Throws<UploadContext.Error>(() => context.Prepare(new BackgroundWorker()));
      }
    }
  }
}
