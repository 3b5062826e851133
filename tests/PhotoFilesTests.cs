/*
 * Prepares four photos with a 1000-pixel limit: two share a file name from different folders, and
 * one cannot be read. The test then checks scaled sizes, distinct temporary names, the recorded
 * error, thumbnails, and cleanup on Dispose.
 */
using System;
using System.IO;
using System.Drawing;
using Upload;
using Xunit;

namespace fpv7uploader_teldaria.Tests {
  public class PhotoFilesTests {
    [Fact]
    public void PreparesScaledCopiesAndThumbnailsAndKeepsFailures() {
      string folder = Photos.Folder();
      string other = Photos.Folder();
      string broken = Path.Combine(folder, "broken.jpg");
      File.WriteAllBytes(broken, new byte[] { 0xFF, 0xD8, 1, 2, 3 });
      DirectoryInfo tmpdir = new DirectoryInfo(Photos.Folder());
      PhotoFiles photos = new PhotoFiles(tmpdir);
      photos.Add(new PhotoFile(Photos.Jpeg(folder, "a.jpg", 3000, 2000)));
      photos.Add(new PhotoFile(Photos.Jpeg(other, "a.jpg", 600, 1600)));
      photos.Add(new PhotoFile(broken));
      photos.Add(new PhotoFile(Photos.Jpeg(folder, "small.jpg", 300, 200)));

      // 3000x2000 is scaled by 1000/3000 to 1000x666, with 666.7 cut down. 600x1600 becomes
      // 375x1000, and 300x200 stays as it is.
      photos.Prepare(1000, false);

      // Safe waits for each photo in turn.
      Assert.Equal(new Size(1000, 666), Photos.SizeOf(photos.Safe(0).TmpFileName));
      Assert.Equal(new Size(375, 1000), Photos.SizeOf(photos.Safe(1).TmpFileName));
      // The second a.jpg gets "$1" so it doesn't clash with the first copy in the shared folder.
      Assert.Equal(Path.Combine(tmpdir.FullName, "a$1.jpg"), photos[1].TmpFileName);
      Assert.NotNull(photos.Safe(2).Error);
      Assert.Null(photos[2].TmpFileName);
      Assert.Equal(new Size(300, 200), Photos.SizeOf(photos.Safe(3).TmpFileName));
      // The thumbnail keeps the photo's 3:2 ratio.
      Assert.Equal(new Size(120, 80), photos[0].Thumbnail.Size);

      string copy = photos[0].TmpFileName;
      photos.Dispose();
      foreach (PhotoFile photo in photos) photo.Dispose();
      // Once both the collection and each photo are disposed, the copy is gone and the thumbnail
      // is released.
      Assert.False(File.Exists(copy));
      Assert.Null(photos[0].Thumbnail);
    }
  }
}
