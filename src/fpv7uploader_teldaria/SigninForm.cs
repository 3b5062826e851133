/*
 * Sign-in dialog. A two-element account array can pre-fill email and password and tick Remember
 * Me. The sign-in and register buttons are drawn from three-image lists: 0 is normal, 1 is hover,
 * 2 is pressed. Mouse handlers swap these images through `ChangeButtonImage`. A click shows the
 * pressed image and starts `ClickTimer`, whose tick restores each button to hover or normal
 * depending on where the cursor is. Sign-in checks that both fields are filled, then calls
 * `_context.Login` and closes only when that succeeds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace fpv7uploader_teldaria {

  /// <summary>Display the sign-in form.</summary>
  public class SigninForm : Form {
    private UploadContext _context;
    private ImageList SigninImage;
    private ImageList RegisterImage;
    private Button Cancel;
    private TextBox Email;
    private TextBox Passwd;
    private CheckBox RememberMe;
    private LinkLabel ForgotPasswd;
    private Label label1;
    private Button Signin;
    private Button Register;
    private Label label2;
    private LinkLabel Privacy;
    private Label label3;
    private Label label4;
    private Label label5;
    private Label label6;
    private Timer ClickTimer;
    private System.ComponentModel.IContainer components;

    /// <summary>Change the image shown on a <see cref="Button"/>.</summary>
    /// <param name="button">The <see cref="Button"/> to display an image on.</param>
    /// <param name="index">The index of the image to be displayed on the <see paramref="button"/>.</param>
    private void ChangeButtonImage(Button button, int index) {
      ImageList images = button.ImageList;
      Image image = null;
      // Does nothing if the button has no image list or the index is past its end. The image that
      // was shown before is disposed after being replaced.
      if (images != null && index < images.Images.Count) {
        image = button.BackgroundImage;
        button.BackgroundImage = button.ImageList.Images[index];
        if (image != null) image.Dispose();
      }
    }

    public SigninForm(UploadContext context, string[] account) {
      _context = context;
      try {
        InitializeComponent();
        ChangeButtonImage(Signin, 0);
        ChangeButtonImage(Register, 0);

        // Clears the designer's default links, then makes the whole label text one link. Its
        // `LinkData` is the URL that `Form_LinkClicked` opens.
        ForgotPasswd.Links.Clear();
        ForgotPasswd.Links.Add(0, ForgotPasswd.Text.Length, _context.Host.WebPage);
        Privacy.Links.Clear();
        Privacy.Links.Add(0, Privacy.Text.Length, UploadContext.Property("PRIVACY_PAGE"));

        // A non-null account must hold at least two elements: email at [0] and password at [1].
        if (account != null) {
          Email.Text = account[0];
          Passwd.Text = account[1];
          RememberMe.Checked = true;
        }
      }
      catch {
        Dispose(true);
        throw;
      }
    }

    /// <summary>Clean up any resources being used.</summary>
    /// <param name="disposing">
    /// <see langword="true"/> if managed resources should be disposed; otherwise, <see langword="false"/>.
    /// </param>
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SigninForm));
      this.Cancel = new System.Windows.Forms.Button();
      this.Email = new System.Windows.Forms.TextBox();
      this.Passwd = new System.Windows.Forms.TextBox();
      this.RememberMe = new System.Windows.Forms.CheckBox();
      this.ForgotPasswd = new System.Windows.Forms.LinkLabel();
      this.label1 = new System.Windows.Forms.Label();
      this.Signin = new System.Windows.Forms.Button();
      this.SigninImage = new System.Windows.Forms.ImageList(this.components);
      this.Register = new System.Windows.Forms.Button();
      this.RegisterImage = new System.Windows.Forms.ImageList(this.components);
      this.label2 = new System.Windows.Forms.Label();
      this.Privacy = new System.Windows.Forms.LinkLabel();
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.ClickTimer = new System.Windows.Forms.Timer(this.components);
      this.SuspendLayout();
      // 
      // Cancel
      // 
      resources.ApplyResources(this.Cancel, "Cancel");
      this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Cancel.Name = "Cancel";
      this.Cancel.UseVisualStyleBackColor = true;
      this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
      // 
      // Email
      // 
      resources.ApplyResources(this.Email, "Email");
      this.Email.Name = "Email";
      // 
      // Passwd
      // 
      resources.ApplyResources(this.Passwd, "Passwd");
      this.Passwd.Name = "Passwd";
      // 
      // RememberMe
      // 
      resources.ApplyResources(this.RememberMe, "RememberMe");
      this.RememberMe.BackColor = System.Drawing.Color.Transparent;
      this.RememberMe.Name = "RememberMe";
      this.RememberMe.UseVisualStyleBackColor = false;
      // 
      // ForgotPasswd
      // 
      resources.ApplyResources(this.ForgotPasswd, "ForgotPasswd");
      this.ForgotPasswd.BackColor = System.Drawing.Color.Transparent;
      this.ForgotPasswd.Cursor = System.Windows.Forms.Cursors.Hand;
      this.ForgotPasswd.Name = "ForgotPasswd";
      this.ForgotPasswd.TabStop = true;
      this.ForgotPasswd.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Form_LinkClicked);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.BackColor = System.Drawing.Color.Transparent;
      this.label1.Name = "label1";
      // 
      // Signin
      // 
      resources.ApplyResources(this.Signin, "Signin");
      this.Signin.Cursor = System.Windows.Forms.Cursors.Hand;
      this.Signin.FlatAppearance.BorderSize = 0;
      this.Signin.ImageList = this.SigninImage;
      this.Signin.Name = "Signin";
      this.Signin.MouseLeave += new System.EventHandler(this.Button_Leave);
      this.Signin.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Button_Move);
      this.Signin.Click += new System.EventHandler(this.Signin_Click);
      this.Signin.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button_Down);
      this.Signin.MouseEnter += new System.EventHandler(this.Button_Enter);
      // 
      // SigninImage
      // 
      this.SigninImage.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SigninImage.ImageStream")));
      this.SigninImage.TransparentColor = System.Drawing.Color.Transparent;
      this.SigninImage.Images.SetKeyName(0, "SignIn_up.png");
      this.SigninImage.Images.SetKeyName(1, "SignIn_over.png");
      this.SigninImage.Images.SetKeyName(2, "SignIn_down.png");
      // 
      // Register
      // 
      resources.ApplyResources(this.Register, "Register");
      this.Register.Cursor = System.Windows.Forms.Cursors.Hand;
      this.Register.FlatAppearance.BorderSize = 0;
      this.Register.ImageList = this.RegisterImage;
      this.Register.Name = "Register";
      this.Register.MouseLeave += new System.EventHandler(this.Button_Leave);
      this.Register.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Button_Move);
      this.Register.Click += new System.EventHandler(this.Register_Click);
      this.Register.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button_Down);
      this.Register.MouseEnter += new System.EventHandler(this.Button_Enter);
      // 
      // RegisterImage
      // 
      this.RegisterImage.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("RegisterImage.ImageStream")));
      this.RegisterImage.TransparentColor = System.Drawing.Color.Transparent;
      this.RegisterImage.Images.SetKeyName(0, "Register_up.png");
      this.RegisterImage.Images.SetKeyName(1, "Register_over.png");
      this.RegisterImage.Images.SetKeyName(2, "Register_down.png");
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.BackColor = System.Drawing.Color.Transparent;
      this.label2.Name = "label2";
      // 
      // Privacy
      // 
      resources.ApplyResources(this.Privacy, "Privacy");
      this.Privacy.BackColor = System.Drawing.Color.Transparent;
      this.Privacy.Cursor = System.Windows.Forms.Cursors.Hand;
      this.Privacy.Name = "Privacy";
      this.Privacy.TabStop = true;
      this.Privacy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Form_LinkClicked);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.BackColor = System.Drawing.Color.Transparent;
      this.label3.Name = "label3";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.BackColor = System.Drawing.Color.Transparent;
      this.label4.Name = "label4";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.BackColor = System.Drawing.Color.Transparent;
      this.label5.ForeColor = System.Drawing.Color.DarkGreen;
      this.label5.Name = "label5";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.BackColor = System.Drawing.Color.Transparent;
      this.label6.ForeColor = System.Drawing.Color.DarkGreen;
      this.label6.Name = "label6";
      // 
      // ClickTimer
      // 
      this.ClickTimer.Tick += new System.EventHandler(this.Button_Release);
      // 
      // SigninForm
      // 
      this.AcceptButton = this.Signin;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.Cancel;
      this.Controls.Add(this.Privacy);
      this.Controls.Add(this.Register);
      this.Controls.Add(this.Signin);
      this.Controls.Add(this.ForgotPasswd);
      this.Controls.Add(this.RememberMe);
      this.Controls.Add(this.Passwd);
      this.Controls.Add(this.Email);
      this.Controls.Add(this.Cancel);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.DoubleBuffered = true;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SigninForm";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private void Signin_Click(object sender, EventArgs e) {
      ChangeButtonImage(Signin, 2);
      // The timer's interval isn't set here, so it uses the `Timer` default. When it ticks,
      // `Button_Release` undoes the pressed image.
      ClickTimer.Start();
      // Checks run in order. A blank email focuses `Email`. An empty password focuses `Passwd`;
      // the password isn't trimmed, so spaces count as input. Otherwise `Login` runs.
      if (String.IsNullOrEmpty(Email.Text.Trim())) Email.Select();
      else if (String.IsNullOrEmpty(Passwd.Text)) Passwd.Select();
      else if (_context.Login(Email.Text.Trim(), Passwd.Text, RememberMe.Checked)) Close();
      // {else user must correct the password and/or email address}
    }

    private void Register_Click(object sender, EventArgs e) {
      ChangeButtonImage(Register, 2);
      ClickTimer.Start();
      // Opens the host web page with the system's default handler, the same target as the
      // forgot-password link.
      Process.Start(_context.Host.WebPage);
    }

    private void Cancel_Click(object sender, EventArgs e) {
      Close();
    }

    private void Form_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
      LinkLabel label = sender as LinkLabel;
      // Marks the clicked link as visited. The null check skips this if the sender isn't a
      // `LinkLabel`.
      if (label != null) label.Links[label.Links.IndexOf(e.Link)].Visited = true;
      string target = e.Link.LinkData as string;
      // Links whose `LinkData` is missing or isn't a string open nothing.
      if (!String.IsNullOrEmpty(target)) Process.Start(target);
    }

    private void Button_Down(object sender, MouseEventArgs e) {
      if (e.Button == MouseButtons.Left) ChangeButtonImage(sender as Button, 2);
    }

    private void Button_Enter(object sender, EventArgs e) {
      ChangeButtonImage(sender as Button, 1);
    }

    private void Button_Move(object sender, MouseEventArgs e) {
      if (e.Button == MouseButtons.Left) {
        Button button = (Button)sender;
        Point point = e.Location;
        Rectangle client = button.ClientRectangle;
        // While the left button is held, the cursor inside the button gives index 2 (pressed).
        // Dragged outside, it gives 1 (hover).
        ChangeButtonImage(button, (client.Contains(point) ? 1 : 0) + 1);
      }
    }

    private void Button_Leave(object sender, EventArgs e) {
      // Timer may still be running if the user left the button before the time had expired.
      ClickTimer.Stop();
      // Stopping the timer first keeps a late tick from overwriting this reset to the normal
      // image.
      ChangeButtonImage(sender as Button, 0);
    }

    private void Button_Release(object sender, EventArgs e) {
      ClickTimer.Stop();
      Point mouse = Control.MousePosition;
      // `hover` is 1 when the cursor is over Signin, 2 when over Register, and 0 otherwise. Only
      // the button under the cursor gets the hover image.
      int hover = Signin.ClientRectangle.Contains(Signin.PointToClient(mouse)) ? 1 : 0;

      if (hover == 0) {
        if (Register.ClientRectangle.Contains(Register.PointToClient(mouse))) hover = 2;
      }
      ChangeButtonImage(Signin, hover == 1 ? 1 : 0);
      ChangeButtonImage(Register, hover == 2 ? 1 : 0);
    }
  }
}
