/*
 * Checks that the account round-trips through the user's settings in encrypted form. Also checks
 * that Reply.ReadInt returns the tag's value, the service's error text, or an Error with no
 * message.
 */
using Upload.RalroTixExternalAPI;
using Xunit;

namespace fpv7uploader_teldaria.Tests {
  public class ProgramTests {
    [Fact]
    public void RemembersAndForgetsTheAccount() {
      // The password holds a newline. GetAccount splits at the first newline only, so the password
      // comes back whole.
      Program.SetAccount(new string[] { "anna@example.org", "pass\nword" });
      Assert.Equal(new string[] { "anna@example.org", "pass\nword" }, Program.GetAccount());
      Assert.DoesNotContain("anna", Properties.Settings.Default.Account);
      // Sealed with the user's own key, not only with the one in the code
      string saved = Properties.Settings.Default.Account;
      Program.SetAccount(new string[] { "anna@example.org", "pass\nword" });
      // Saving the same account again must give different stored text.
      Assert.NotEqual(saved, Properties.Settings.Default.Account);
      // Null stores an empty string, which GetAccount turns back into null.
      Program.SetAccount(null);
      Assert.Null(Program.GetAccount());
    }

    [Fact]
    public void ReadsTheAnswerOrItsError() {
      Assert.Equal(7, Reply.ReadInt(Answer("<createAlbum><aid>7</aid></createAlbum>"), "createAlbum", "aid"));
      Assert.Equal("No such album", Assert.Throws<Error>(() => Reply.ReadInt(Answer("<uploadImage><error_message>No such album</error_message></uploadImage>"), "uploadImage", "pid")).Message);
      // With no pid element, the Error carries an empty message.
      Assert.Equal("", Assert.Throws<Error>(() => Reply.ReadInt(Answer("<uploadImage></uploadImage>"), "uploadImage", "pid")).Message);
      // The root names a different function, so Error is thrown before any pid is read.
      Assert.Throws<Error>(() => Reply.ReadInt(Answer("<getToken><pid>1</pid></getToken>"), "uploadImage", "pid"));
    }

    private static System.IO.Stream Answer(string xml) {
      return new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml));
    }
  }
}
