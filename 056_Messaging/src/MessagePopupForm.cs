/*
 * Shows a message page in an embedded browser inside a topmost tool window that has no taskbar
 * entry, placed at the lower-right of the primary screen. ShowMessage stores the message and posts
 * its request. The DocumentCompleted handler then checks the loaded page, sets the shown flag and
 * may wait until a given time of day. After that it sizes and places the form, starts intercepting
 * link clicks, shows the form and records the message. Clearing the shown flag hides the form, and
 * the Shown and VisibleChanged handlers hide the form whenever it becomes visible while the flag
 * is clear.
 */
using VALSAFEN.Client.Core;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Contracts.Pelnotia.ClientMessaging;
using VALSAFEN.Messaging;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.Tools;
using DorbeVex.Client.Library.UI.Controls;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

public sealed class MessagePopupForm : VALSAFENForm
{
  /// <summary>
  /// Set true only after a loaded page passes every check; cleared by failures, link clicks and
  /// user closing.
  /// </summary>
  private bool shown;
  /// <summary>
  /// Assigned by ShowMessage before navigating and read by DocumentCompleted for show time, size
  /// and recording.
  /// </summary>
  private GetMessageResult message;
  private IContainer components;
  private WebBrowser webBrowser;

  public MessagePopupForm()
  {
    this.InitializeComponent();
    this.Text = RebrandingHolder.ApplicationCaptionBranded;
    this.Icon = ImageResource.ApplicationIcon;
    this.webBrowser.ScrollBarsEnabled = false;
    this.MinimizeBox = false;
    this.MaximizeBox = false;
    this.webBrowser.DocumentCompleted += (WebBrowserDocumentCompletedEventHandler) (async (sender, e) =>
    {
      try
      {
        Program.GetLogger().Debug($"WebBrowserDocumentCompleted; URL='{e.Url}'");
        WebBrowser browser = sender as WebBrowser;
        if (browser == null)
        {
          Program.GetLogger().Error("WebBrowserDocumentCompleted: Sender is not object WebBrowser");
        }
        else
        {
          // Completion events whose URL differs from the browser's own Url, such as a frame's, are
          // ignored.
          if (browser.Url != e.Url)
          {
            Program.GetLogger().Error($"WebBrowserDocumentCompleted; URL='{browser.Url}' and URL='{e.Url}' are different.");
            return;
          }
          if (browser.Url.AbsoluteUri == "about:blank")
          {
            Program.GetLogger().Error($"WebBrowserDocumentCompleted; URL='{browser.Url}' and URL='{e.Url}' are different.");
          }
          else if (browser.Document == (HtmlDocument) null)
          {
            Program.GetLogger().Error("WebBrowserDocumentCompleted: Document is null");
          }
          else if (browser.Document.Body == (HtmlElement) null)
          {
            Program.GetLogger().Error("WebBrowserDocumentCompleted: Document body is null");
          }
          else if (string.IsNullOrEmpty(browser.Document.Body.InnerHtml))
          {
            Program.GetLogger().Error("WebBrowserDocumentCompleted: Document body inner html is null or empty");
          }
          else
          {
            // Set before the wait so that a SetShown(false) arriving during the wait still makes
            // VisibleChanged hide the form once Show runs.
            this.SetShown(true);
            if (this.message.ShowTime.HasValue)
            {
              // Only the time of day counts. For example, a show time of 09:00 at 08:00 gives
              // 1:00. At 10:30 it gives -1:30, and adding a day makes that 22:30.
              TimeSpan timeSpan = this.message.ShowTime.Value.TimeOfDay - DateTime.Now.TimeOfDay;
              if (DateTime.Now.TimeOfDay > this.message.ShowTime.Value.TimeOfDay)
                timeSpan = timeSpan.Add(new TimeSpan(24, 0, 0));
              Program.GetLogger().Info("WebBrowserDocumentCompleted; Show time specified: {wait}", (object) timeSpan.ToReadableString());
              // Waits on a pool thread for up to timeSpan while the UI thread runs on, and goes on
              // here on the UI thread. If Program.ExitSignal is signalled first (index 0), the popup
              // is never shown.
              if (await System.Threading.Tasks.Task.Run(() => System.Threading.WaitHandle.WaitAny(new System.Threading.WaitHandle[1]
              {
                Program.ExitSignal
              }, timeSpan)) == 0)
                return;
            }
            Program.GetLogger().Debug("WebBrowserDocumentCompleted; Full screen window size");
            // Zero or unset sizes keep the 500x350 client size from InitializeComponent.
            if ((int) this.message.WindowWidth > 0 && (int) this.message.WindowHeight > 0)
              this.SetClientSizeCore((int) this.message.WindowWidth, (int) this.message.WindowHeight);
            // Uses the form's outer size, so its bottom-right corner meets the working area's
            // width and height.
            this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - this.Width, Screen.PrimaryScreen.WorkingArea.Height - this.Height);
            // Hooked only now, so the initial navigation is not cancelled. HideForm unhooks it, so
            // repeated shows do not stack handlers.
            this.webBrowser.Navigating += new WebBrowserNavigatingEventHandler(this.WebBrowser_Navigating);
            this.Show();
            try
            {
              // A failure here is only logged and the popup stays visible.
              Program.RecordMessage(this.message);
            }
            catch (Exception ex)
            {
              Program.GetLogger().Error<Exception>(ex);
            }
          }
        }
      }
      catch (Exception ex)
      {
        this.SetShown(false);
        Program.GetLogger().Error<Exception>(ex);
      }
    });
  }

  public void ShowMessage(GetMessageResult result)
  {
    try
    {
      // Returns without storing the message, so the form keeps whatever state it had.
      if (string.IsNullOrEmpty(result.MessageUrl))
        return;
      this.message = result;
      // Sends RequestParameters as a form-encoded body with no target frame.
      this.webBrowser.Navigate(result.MessageUrl, (string) null, result.RequestParameters, "Content-Type: application/x-www-form-urlencoded");
      Program.GetLogger().Debug($"Set webBrowser url: {result.MessageUrl}");
    }
    catch (Exception ex)
    {
      this.SetShown(false);
      Program.GetLogger().Error<Exception>(ex);
    }
  }

  /// <summary>
  /// Every navigation after display is cancelled. Only absolute http/https URLs are passed to the
  /// system's default handler, and the popup is then hidden.
  /// </summary>
  private void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
  {
    try
    {
      Program.GetLogger().Debug($"Navigating to new url: {e.Url}. Opening in web browser...");
      e.Cancel = true;
      if (e.Url != (Uri) null && e.Url.IsAbsoluteUri && (e.Url.Scheme == Uri.UriSchemeHttp || e.Url.Scheme == Uri.UriSchemeHttps))
        Process.Start(e.Url.ToString());
      else
        Program.GetLogger().Error($"Navigating: url '{e.Url}' is not a web address and is not opened.");
      this.SetShown(false);
    }
    catch (Exception ex)
    {
      Program.GetLogger().Error<Exception>(ex);
    }
  }

  private void HideForm()
  {
    // Removing a new delegate instance works because delegates compare equal on target and method.
    this.webBrowser.Navigating -= new WebBrowserNavigatingEventHandler(this.WebBrowser_Navigating);
    this.Hide();
  }

  private void Form_Closed(object sender, FormClosedEventArgs e)
  {
    this.SetShown(false);
    Program.GetLogger().Debug("Close View webBrowser");
  }

  public bool IsShown() => this.shown;

  /// <summary>
  /// Setting true only records the flag. Setting false also hides the form through SafeInvoke, so
  /// it can be called from any thread.
  /// </summary>
  public void SetShown(bool value)
  {
    this.shown = value;
    if (!this.shown)
      this.SafeInvoke((Action) (() => this.HideForm()));
    Program.GetLogger().Debug($"Current stopCalled = {value}");
  }

  public override string Text
  {
    get => base.Text;
    set => base.Text = value;
  }

  private void Form_Shown(object sender, EventArgs e)
  {
    // A display that was not requested through DocumentCompleted is undone at once.
    if (this.IsShown())
      return;
    this.SafeInvoke((Action) (() => this.HideForm()));
    Program.GetLogger().Debug($"Shown handler: stopCalled={this.IsShown()}; {Environment.NewLine + new StackTrace()?.ToString()}");
  }

  private void Form_VisibleChanged(object sender, EventArgs e)
  {
    // Catches becoming visible by means other than Shown, such as a later Show call while the flag
    // is clear.
    if (!this.Visible || this.IsShown())
      return;
    this.SafeInvoke((Action) (() => this.HideForm()));
    Program.GetLogger().Debug($"VisibleChanged handler: stopCalled={this.IsShown()}; {Environment.NewLine + new StackTrace()?.ToString()}");
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    this.webBrowser = new WebBrowser();
    this.SuspendLayout();
    this.webBrowser.Dock = DockStyle.Fill;
    this.webBrowser.IsWebBrowserContextMenuEnabled = false;
    this.webBrowser.Location = new Point(0, 0);
    this.webBrowser.Margin = new Padding(0);
    this.webBrowser.MinimumSize = new Size(20, 20);
    this.webBrowser.Name = "webBrowser";
    this.webBrowser.ScriptErrorsSuppressed = true;
    this.webBrowser.ScrollBarsEnabled = false;
    this.webBrowser.Size = new Size(500, 350);
    this.webBrowser.TabIndex = 0;
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.ClientSize = new Size(500, 350);
    this.Controls.Add(this.webBrowser);
    this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
    this.Location = new Point(-500, -500);
    this.Name = nameof (MessagePopupForm);
    this.ShowInTaskbar = false;
    this.StartPosition = FormStartPosition.Manual;
    this.Text = "Messaging";
    this.TopMost = true;
    this.FormClosing += (FormClosingEventHandler) ((sender, e) =>
    {
      if (e.CloseReason != CloseReason.UserClosing)
        return;
      e.Cancel = true;
      this.SetShown(false);
    });
    this.FormClosed += new FormClosedEventHandler(this.Form_Closed);
    this.Shown += new EventHandler(this.Form_Shown);
    this.VisibleChanged += new EventHandler(this.Form_VisibleChanged);
    this.ResumeLayout(false);
  }
}
