using System;
using System.Diagnostics;
using System.Drawing;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace xoom.net.Tests
{
	/// <summary>
	/// Drives the program under an X server as a user would: the cursor, the tray menu's items as
	/// InitializeComponent wires them, and real key presses through xdotool. Only one magnifier may
	/// exist at a time on a display, so every test disposes the one it made.
	/// </summary>
	public class MagnifierFormTests : IDisposable
	{
		private MagnifierForm form;

		public MagnifierFormTests()
		{
			// as under a debugger on Windows: a control touched off its own thread throws
			Control.CheckForIllegalCrossThreadCalls = true;
		}

		public void Dispose()
		{
			if( this.form != null )
				this.form.Dispose();
			// lets the X server see the window go before the next magnifier looks for it
			Application.DoEvents();
		}

		private T Get<T>(string name)
		{
			return (T)typeof(MagnifierForm).GetField( name, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( this.form );
		}

		private void Click(string menuItem)
		{
			this.Get<MenuItem>( menuItem ).PerformClick();
		}

		private void DoubleClickTrayIcon()
		{
			typeof(NotifyIcon).GetMethod( "OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( this.Get<NotifyIcon>( "trayIcon" ), new object[] { EventArgs.Empty } );
		}

		private Image Picture()
		{
			return this.Get<CapturePictureBox>( "pictureBox" ).Image;
		}

		/// <summary>
		/// Pumps messages until the condition holds or five seconds pass, and returns it.
		/// </summary>
		private static bool WaitFor(Func<bool> condition)
		{
			DateTime deadline = DateTime.Now.AddSeconds( 5 );
			while( !condition() && DateTime.Now < deadline )
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep( 5 );
			}
			return condition();
		}

		/// <summary>
		/// Runs an X client and pumps messages until it ends, as it may ask this process for the
		/// clipboard.
		/// </summary>
		private static string Run(string program, string arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo( program, arguments );
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using( Process process = Process.Start( start ) )
			{
				WaitFor( () => process.HasExited );
				return process.StandardOutput.ReadToEnd();
			}
		}

		/// <summary>
		/// One xdotool call holds each step (such as "keydown alt") for 60 ms while messages are
		/// pumped, so the keyboard hook sees every change in its own time.
		/// </summary>
		private static void Press(params string[] steps)
		{
			Run( "xdotool", string.Join( " sleep 0.06 ", steps ) + " sleep 0.06" );
		}

		private void WaitForHotkeys()
		{
			Assert.True( WaitFor( () => this.Get<int>( "keyDelay" ) == 0 ) );
		}

		private void AssertZoom(int sourceSize, string checkedItem)
		{
			Assert.True( WaitFor( () => this.Picture().Width == sourceSize ) );
			foreach( string item in new string[] { "menuItemZoom2x", "menuItemZoom4x", "menuItemZoom8x" } )
				Assert.Equal( item == checkedItem, this.Get<MenuItem>( item ).Checked );
		}

		private static Form ColouredWindow(Color colour)
		{
			Form window = new Form();
			window.FormBorderStyle = FormBorderStyle.None;
			window.BackColor = colour;
			window.StartPosition = FormStartPosition.Manual;
			window.Bounds = new Rectangle( 100, 100, 300, 300 );
			window.Show();
			return window;
		}

		[Fact]
		public void StartShowsTheMagnifierWithTheZoomedSquareBesideTheCursor()
		{
			using( Form window = ColouredWindow( Color.Red ) )
			{
				Cursor.Position = new Point( 250, 250 );
				this.form = new MagnifierForm();

				Assert.True( this.form.Visible );
				Assert.True( WaitFor( () => this.form.Left == 267 && this.form.Top == 267 ) );
				Assert.True( WaitFor( () => this.Get<Label>( "labelMousePosition" ).Text == "Cursor: x=251, y=251" ) );
				Assert.True( WaitFor( () => this.PictureIsAll( Color.Red ) ) );

				// each capture disposes the picture it replaces
				Image shown = this.Picture();
				Assert.True( WaitFor( () => this.Picture() != shown ) );
				Assert.Throws<ArgumentException>( () => shown.Width );

				// the capture follows the screen as it changes
				window.BackColor = Color.Blue;
				Assert.True( WaitFor( () => this.PictureIsAll( Color.Blue ) ) );
			}
		}

		private bool PictureIsAll(Color colour)
		{
			Bitmap picture = (Bitmap)this.Picture();
			if( picture.Width != 32 || picture.Height != 32 )
				return false;
			for( int x = 0; x < 32; x++ )
				for( int y = 0; y < 32; y++ )
					if( picture.GetPixel( x, y ).ToArgb() != colour.ToArgb() )
						return false;
			return true;
		}

		[Fact]
		public void WindowStaysOnScreenNearTheEdgesAndOffTheTopLeftCorner()
		{
			this.form = new MagnifierForm();
			Rectangle screen = Screen.PrimaryScreen.Bounds;

			// near the right and bottom edges the window goes left of and above the cursor
			Cursor.Position = new Point( screen.Width - 10, screen.Height - 10 );
			Assert.True( WaitFor( () => this.form.Left == screen.Width - 10 - 32 - 1 - 130 ) );
			Assert.True( WaitFor( () => this.form.Top == screen.Height - 10 - 32 - 1 - 146 ) );

			// near the top-left corner it stands at the source size from the corner
			Cursor.Position = new Point( 5, 5 );
			Assert.True( WaitFor( () => this.form.Left == 32 && this.form.Top == 32 ) );
		}

		[Fact]
		public void TrayIconDoubleClickAndAltGraveToggleTheMagnifier()
		{
			this.form = new MagnifierForm();
			Assert.True( WaitFor( () => this.Picture().Width == 32 ) );

			this.DoubleClickTrayIcon();
			Assert.False( this.form.Visible );
			Assert.Null( this.Get<Bitmap>( "captureBitmap" ) );
			Image stopped = this.Picture();

			this.DoubleClickTrayIcon();
			Assert.True( this.form.Visible );
			Assert.True( WaitFor( () => this.Picture() != stopped ) );

			// the hook is global: it works while another window has the focus
			this.WaitForHotkeys();
			using( Form window = ColouredWindow( Color.Blue ) )
			{
				window.Activate();
				Press( "keydown alt", "keydown grave", "keyup grave", "keyup alt" );
				Assert.True( WaitFor( () => !this.form.Visible ) );
				this.WaitForHotkeys();
				Press( "keydown alt", "keydown grave", "keyup grave", "keyup alt" );
				Assert.True( WaitFor( () => this.form.Visible ) );
			}
		}

		[Fact]
		public void ZoomItemsAndAltDigitsSetTheSourceSize()
		{
			this.form = new MagnifierForm();
			this.AssertZoom( 32, "menuItemZoom4x" );

			this.Click( "menuItemZoom2x" );
			this.AssertZoom( 64, "menuItemZoom2x" );
			this.Click( "menuItemZoom8x" );
			this.AssertZoom( 16, "menuItemZoom8x" );
			this.Click( "menuItemZoom4x" );
			this.AssertZoom( 32, "menuItemZoom4x" );

			this.WaitForHotkeys();
			Press( "keydown alt", "keydown 1", "keyup 1", "keyup alt" );
			this.AssertZoom( 64, "menuItemZoom2x" );
			this.WaitForHotkeys();
			Press( "keydown alt", "keydown 3", "keyup 3", "keyup alt" );
			this.AssertZoom( 16, "menuItemZoom8x" );
			this.WaitForHotkeys();
			Press( "keydown alt", "keydown 2", "keyup 2", "keyup alt" );
			this.AssertZoom( 32, "menuItemZoom4x" );
		}

		[Fact]
		public void ZoomHotkeysAreIgnoredRightAfterAChangeAndWhileHidden()
		{
			this.form = new MagnifierForm();

			// Alt+3 comes within the delay after Alt+1's change
			this.WaitForHotkeys();
			Press( "keydown alt", "keydown 1", "keyup 1", "keydown 3", "keyup 3", "keyup alt" );
			this.AssertZoom( 64, "menuItemZoom2x" );

			this.DoubleClickTrayIcon();
			this.WaitForHotkeys();
			Press( "keydown alt", "keydown 3", "keyup 3", "keyup alt" );
			Assert.True( this.Get<MenuItem>( "menuItemZoom2x" ).Checked );
			Assert.Equal( 2, this.Get<int>( "zoomFactor" ) );
		}

		[Fact]
		public void QualityZoomSwitchesBetweenSharpBlocksAndSmoothScaling()
		{
			this.form = new MagnifierForm();
			CapturePictureBox pictureBox = this.Get<CapturePictureBox>( "pictureBox" );

			this.Click( "menuItemQualityZoom" );
			Assert.True( this.Get<MenuItem>( "menuItemQualityZoom" ).Checked );
			Assert.True( pictureBox.QualityZoom );
			this.WaitForHotkeys();
			Press( "keydown ctrl", "keydown alt", "keydown shift", "keyup shift", "keyup alt", "keyup ctrl" );
			Assert.False( this.Get<MenuItem>( "menuItemQualityZoom" ).Checked );
			Assert.False( pictureBox.QualityZoom );

			// hidden, the capture stops and leaves a two-colour picture alone
			this.DoubleClickTrayIcon();
			Bitmap twoColours = new Bitmap( 4, 4 );
			using( Graphics graphics = Graphics.FromImage( twoColours ) )
			{
				graphics.Clear( Color.Red );
				graphics.FillRectangle( Brushes.Blue, 2, 0, 2, 4 );
			}
			pictureBox.Image = twoColours;
			Assert.Equal( 2, this.ColoursDrawn( pictureBox ) );
			this.Click( "menuItemQualityZoom" );
			Assert.True( this.ColoursDrawn( pictureBox ) > 2 );
		}

		private int ColoursDrawn(Control control)
		{
			HashSet<int> colours = new HashSet<int>();
			using( Bitmap drawn = new Bitmap( 128, 128 ) )
			{
				control.DrawToBitmap( drawn, new Rectangle( 0, 0, 128, 128 ) );
				for( int x = 0; x < 128; x++ )
					for( int y = 0; y < 128; y++ )
						colours.Add( drawn.GetPixel( x, y ).ToArgb() );
			}
			return colours.Count;
		}

		[Fact]
		public void CtrlAltCCopiesThePicture()
		{
			this.form = new MagnifierForm();
			Assert.True( WaitFor( () => this.Picture().Width == 32 ) );
			this.WaitForHotkeys();
			Clipboard.SetText( "before" );
			Assert.DoesNotContain( "PIXMAP", Run( "xclip", "-selection clipboard -t TARGETS -o" ) );

			Press( "keydown ctrl", "keydown alt", "keydown c", "keyup c", "keyup alt", "keyup ctrl" );
			// Mono offers an image to the other X clients, though it cannot read one back itself
			Assert.Contains( "PIXMAP", Run( "xclip", "-selection clipboard -t TARGETS -o" ) );
		}

		[Fact]
		public void AutoStartupWritesTheRunValueAndStartsHidden()
		{
			const string runKeyPath = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
			string exe = Application.ExecutablePath;
			string name = exe.Substring( exe.LastIndexOf( "\\" ) + 1 );
			Registry.CurrentUser.CreateSubKey( runKeyPath ).Close();
			this.form = new MagnifierForm();

			try
			{
				this.Click( "menuItemAutoStartup" );
				Assert.True( this.Get<MenuItem>( "menuItemAutoStartup" ).Checked );
				Assert.Equal( exe, Registry.CurrentUser.OpenSubKey( runKeyPath ).GetValue( name ) );

				this.Dispose();
				this.form = new MagnifierForm();
				Assert.False( this.form.Visible );
				Assert.True( this.Get<MenuItem>( "menuItemAutoStartup" ).Checked );

				this.Click( "menuItemAutoStartup" );
				Assert.False( this.Get<MenuItem>( "menuItemAutoStartup" ).Checked );
				Assert.Null( Registry.CurrentUser.OpenSubKey( runKeyPath ).GetValue( name ) );
			}
			finally
			{
				Registry.CurrentUser.OpenSubKey( runKeyPath, true ).DeleteValue( name, false );
			}
		}

		[Fact]
		public void AboutOpensTheBoxAndAClickOnItsBackgroundClosesIt()
		{
			this.form = new MagnifierForm();
			HashSet<AboutForm> shown = new HashSet<AboutForm>();

			using( Timer timer = new Timer() )
			{
				timer.Interval = 300;
				timer.Tick += delegate {
					AboutForm about = this.Get<AboutForm>( "aboutForm" );
					if( about == null || !about.Visible )
						return;
					Assert.NotNull( about.BackgroundImage );
					shown.Add( about );
					// the background, clear of the three link areas
					Run( "xdotool", "mousemove " + (about.Left + 250) + " " + (about.Top + 150) + " click 1" );
				};
				timer.Start();

				this.Click( "menuItemAbout" );
				this.Click( "menuItemAbout" );
			}
			Assert.Equal( 2, shown.Count );
			Assert.Null( this.Get<AboutForm>( "aboutForm" ) );
		}

		[Fact]
		public void SecondStartShowsAnotherInstanceAndExitsWith100()
		{
			this.form = new MagnifierForm();

			ProcessStartInfo start = new ProcessStartInfo( "mono", "\"" + typeof(MagnifierForm).Assembly.Location + "\"" );
			start.UseShellExecute = false;
			using( Process second = Process.Start( start ) )
			{
				try
				{
					// the box is titled like the magnifier: two such windows shown
					Assert.True( WaitFor( () => Run( "xdotool", "search --onlyvisible --name ^xoom$" ).Trim().Split( '\n' ).Length > 1 ) );
					Assert.False( second.HasExited );
					// X without a window manager gives the keys to the window under the pointer,
					// and the box stands in the middle of the screen
					Rectangle screen = Screen.PrimaryScreen.Bounds;
					Run( "xdotool", "mousemove " + screen.Width / 2 + " " + screen.Height / 2 + " key Return" );
					Assert.True( WaitFor( () => second.HasExited ) );
					Assert.Equal( 100, second.ExitCode );
				}
				finally
				{
					if( !second.HasExited )
						second.Kill();
				}
			}
		}
	}
}
