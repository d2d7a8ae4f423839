/*
 * Runs a screen magnifier that lives in the tray: a small borderless form follows the cursor and
 * shows a stretched copy of the screen square around it, with the cursor position below. A
 * thread-pool timer fires every TimerPeriod milliseconds. Each tick works out the capture origin
 * and the form position, then marshals to the UI thread, where CaptureScreen blits the square into
 * captureBitmap and hands a clone to the picture box. InitializeCapture builds the display DC,
 * graphics and bitmap, and StopCapture tears them down; each stops the timer before touching them.
 * A global keyboard hook and the tray menu drive toggling, zoom factor, quality zoom, clipboard
 * copy and registry auto-start.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using GlobalHook;
using Microsoft.Win32;

namespace xoom.net
{	
	public class MagnifierForm: System.Windows.Forms.Form
	{
		/// <summary>
		/// Side in pixels of the shown image. The captured square is this divided by zoomFactor,
		/// then stretched back to this size.
		/// </summary>
		private const int MagnifiedSize = 128;
		private const int TimerPeriod = 15;
		/// <summary>
		/// Width and height match the client size set in InitializeComponent. TimerTick uses them
		/// to flip the form to the other side of the cursor near screen edges.
		/// </summary>
		private const int FormHeight = 146;
		private const int FormWidth = 130;
		private const int KeyDelayTicks = 20;    // timer ticks during which keyboard shortcuts are ignored after re-initialising
		private const string RunKeyPath = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";

		private int zoomFactor = 4;
		/// <summary>
		/// Side of the captured square: 128/2 = 64, 128/4 = 32, 128/8 = 16 pixels.
		/// </summary>
		private int sourceSize;
		/// <summary>
		/// Gap between the cursor and the form: 17 at 8x, otherwise sourceSize/2 + 1, so 33 at 2x
		/// and 17 at 4x.
		/// </summary>
		private int cursorOffset;
		private int borderWidth;
		private string pixelColor;
		private bool isZooming = false;
		private bool isBusy = false;
		private bool altPressed = false;		// Alt key
		private bool ctrlPressed = false;		// Ctrl key
		private KeyboardHook keyboardHook;
		private System.Threading.Timer timer;
		private System.Threading.TimerCallback timerCallback;
		private int keyDelay;		// ticks left before keyboard shortcuts are accepted again
		private IntPtr screenDc;
		private IntPtr bitmapDc;
		private System.Drawing.Graphics screenGraphics;
		private System.Drawing.Graphics bitmapGraphics;
		private System.Drawing.Bitmap captureBitmap;
		private AboutForm aboutForm;

		[DllImport("gdi32.dll")]
		private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);
		[DllImport("gdi32.dll")]
		private static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);
		[DllImport("gdi32.dll")]
		private static extern long GetPixel(IntPtr hdcSrc, long x, long y);
		[DllImport("user32.dll")]
		public static extern int FindWindow(string ClassName, string WindowName);

		private System.Windows.Forms.Label labelMousePosition;
		private CapturePictureBox pictureBox;
		private System.Windows.Forms.ContextMenu trayMenu;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.MenuItem menuItemZoomFactor;
		private System.Windows.Forms.MenuItem menuItemZoom2x;
		private System.Windows.Forms.MenuItem menuItemZoom4x;
		private System.Windows.Forms.MenuItem menuItemZoom8x;
		private System.Windows.Forms.MenuItem menuItemAutoStartup;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.NotifyIcon trayIcon;
		private System.Windows.Forms.MenuItem menuItemQualityZoom;
		private System.Windows.Forms.MenuItem menuItemSeparator2;
		private System.Windows.Forms.MenuItem menuItemSeparator1;
		private System.ComponentModel.IContainer components;

		public MagnifierForm()
		{
			InitializeComponent();

			try
			{
				// check whether an instance is already running
				int loHWnd = FindWindow( "WindowsForms10.Window.8.app3", Text );
				
				// A non-zero handle means a window with this class name and the same title already
				// exists. The process then exits with code 100 before any hook or timer is
				// created.
				if (loHWnd != 0)
				{
					MessageBox.Show(this, "Another instance of this applications is already running.",
						"xoom", MessageBoxButtons.OK, MessageBoxIcon.Error);
					Environment.Exit(100);
				}
				
				this.pictureBox.QualityZoom = false;

				// set up keyboard hook function
				this.keyboardHook = new KeyboardHook();
				this.keyboardHook.KeyDown += new KeyEventHandler(KeyboardHook_KeyDown);
				this.keyboardHook.KeyUp += new KeyEventHandler(KeyboardHook_KeyUp);

				this.timerCallback = new TimerCallback(TimerTick);
				// Created with due time Infinite, so it stays idle until InitializeCapture starts
				// it.
				this.timer = new System.Threading.Timer(this.timerCallback, null, Timeout.Infinite, TimerPeriod);

				// set initial image magnification and width so that it does not lag
				this.InitializeCapture( false );

				// reflect registry start-up entry
				menuItemAutoStartup.Checked = this.IsAutoStartEnabled();

				this.trayIcon.Visible = true;

				// show form so that tray icon is shown
				if( menuItemAutoStartup.Checked == false )
				{
					// Reached only when auto-start is not registered. A registered start leaves
					// the form hidden, with only the tray icon, until it is toggled.
					this.isZooming = true;
					this.ShowMagnifier( this.isZooming );
				}
			}
			catch(Exception ex)
			{
				// The null checks cover a failure before the hook or timer existed. The process
				// exits with code -1 afterwards.
				if (this.keyboardHook != null)
					this.keyboardHook.Unhook();
					
				if (this.timer != null)
					this.timer.Dispose();
				
				MessageBox.Show("Problem initiating system level hooks: " + ex.Message + "\nApplication will now exit.",
					"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				
				Environment.Exit(-1);
			}
		}

		private void ShowMagnifier( bool show )
		{
			if( show )
			{
				// InitializeComponent starts the form at Opacity 0, so it stays invisible until it
				// is first shown here.
				this.Opacity = 100;
				this.TopMost = true;
				this.Show();
				this.BringToFront();
			}
			else
			{
				this.Hide();
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread and hands the capture to the UI thread. isBusy drops ticks
		/// that arrive while an earlier tick is still capturing.
		/// </summary>
		private void TimerTick(Object state)
		{
			// Counted down on every tick, including ticks that return early while not zooming.
			if( keyDelay > 0 )
				keyDelay--;

			if( isZooming == false )
				return;

			if( isBusy == true )
				return;
			else
				isBusy = true;
	
			try
			{
				int cursorX = Cursor.Position.X;
				int cursorY = Cursor.Position.Y;

				// Centre the square on the cursor and clamp it inside the primary screen. With
				// sourceSize 32 and width 1920: cursorX 10 gives 0, cursorX 500 gives 484, and
				// cursorX 1910 gives 1894, which is clamped to 1888.
				int sourceX, sourceY;

				// send coordinates to a bitmap
				sourceX = cursorX <= sourceSize/2 ? 0 : cursorX - sourceSize/2;
				if( sourceX >= Screen.PrimaryScreen.Bounds.Width - sourceSize )
					sourceX = Screen.PrimaryScreen.Bounds.Width - sourceSize;

				sourceY = cursorY <= sourceSize/2 ? 0 : cursorY - sourceSize/2;
				if( sourceY >= Screen.PrimaryScreen.Bounds.Height - sourceSize )
					sourceY = Screen.PrimaryScreen.Bounds.Height - sourceSize;

				// The form goes below-right of the cursor, or above-left when it would pass the
				// right or bottom edge. At 4x and width 1920, cursorX 1000 gives 1017, while
				// cursorX 1800 (at least 1920 - 147) gives 1800 - 32 - 1 - 130 = 1637.
				int formLeft, formTop;

				// set control positions
				if( cursorX >= Screen.PrimaryScreen.Bounds.Width - (FormWidth+cursorOffset) )
					formLeft = cursorX - sourceSize - borderWidth - FormWidth;
				else
					formLeft = cursorX + cursorOffset;

				if( cursorY >= Screen.PrimaryScreen.Bounds.Height - (FormHeight+cursorOffset) )
					formTop = cursorY - sourceSize - borderWidth - FormHeight;
				else
					formTop = cursorY + cursorOffset;

				// Near the left or top edge the form is pinned at sourceSize, overriding the
				// choice above.
				if( cursorX <= sourceSize/2 )
					formLeft = sourceSize;

				if( cursorY <= sourceSize/2 )
					formTop = sourceSize;

				// The capture and the form, label and picture box belong to the UI thread, where
				// InitializeCapture and StopCapture run too.
				this.Invoke( (MethodInvoker)delegate
				{
					CaptureScreen( sourceX, sourceY );
							
					this.Left = formLeft;
					this.Top = formTop;

					// The shown coordinates are one-based.
					labelMousePosition.Text = "Cursor: x=" + (cursorX+1).ToString() + ", y=" + (cursorY+1).ToString();
				} );
			}
			catch(Exception)
			{
			}

			// Also reached after an exception, because the catch swallows it, so later ticks are
			// not blocked.
			isBusy = false;
		}

		private void KeyboardHook_KeyDown(Object sender, KeyEventArgs e)
		{
			// While keyDelay is positive every key-down is ignored, modifiers included. Key-up is
			// not gated, so releases still clear the flags.
			if( this.keyDelay > 0 ) return;

			if( e.KeyCode == Keys.LMenu || e.Alt == true )
				altPressed = true;

			if( e.KeyCode == Keys.LControlKey || e.Control == true )
				ctrlPressed = true;

			// Alt plus the tilde key toggles the magnifier in either state. The shortcuts below
			// work only while zooming.
			if( e.KeyCode == Keys.Oemtilde && altPressed == true )
				ToggleMagnifier();

			if( isZooming == false )
				return;

			if( e.KeyCode == Keys.LShiftKey && altPressed == true && ctrlPressed == true)
				this.menuItemQualityZoom_Click( null, null );

			// Passing true keeps the copied image on the clipboard after the program exits.
			if( e.KeyCode == Keys.C && altPressed == true && ctrlPressed == true )
				System.Windows.Forms.Clipboard.SetDataObject( this.pictureBox.Image, true );

			// Alt+1, Alt+2 and Alt+3 select 2x, 4x and 8x. Each one resets the capture, which
			// restarts keyDelay.
			if( e.KeyCode == Keys.D1 && altPressed == true )
				menuItemZoom2x_Click( null, null );

			if( e.KeyCode == Keys.D2 && altPressed == true )
				menuItemZoom4x_Click( null, null );
			
			if( e.KeyCode == Keys.D3 && altPressed == true )
				menuItemZoom8x_Click( null, null );
		}

		private void KeyboardHook_KeyUp(Object sender, KeyEventArgs e)
		{
			if( e.KeyCode == Keys.LMenu || e.Alt == true )
				altPressed = false;

			if( e.KeyCode == Keys.LControlKey || e.Control == true )
				ctrlPressed = false;
		}

		private void InitializeCapture( bool reset )
		{
			// Ticks stop first so none of them uses the capture objects while they are replaced.
			timer.Change( Timeout.Infinite, TimerPeriod );

			try
			{
				if( reset == true )
				{
					this.StopCapture();
					captureBitmap = null;
					bitmapGraphics = null;
					screenGraphics = null;
				}
				
				sourceSize = MagnifiedSize/zoomFactor;
				this.cursorOffset = (zoomFactor == 8) ? 17 : sourceSize/2 + 1;
				this.borderWidth = 1;
				this.pixelColor = "000000";

				screenDc = CreateDC( "DISPLAY", null, null, IntPtr.Zero );
				screenGraphics = System.Drawing.Graphics.FromHdc( screenDc );
				captureBitmap = new Bitmap( sourceSize, sourceSize, screenGraphics );
				bitmapGraphics = System.Drawing.Graphics.FromImage( captureBitmap );
			}
			catch(Exception)
			{
			}

			// keyDelay is set before the restart so shortcuts pause for KeyDelayTicks ticks (20 ×
			// 15 ms = 300 ms). Due time 0 fires the first tick at once.
			keyDelay = KeyDelayTicks;
			timer.Change( 0, TimerPeriod );
		}

		private void StopCapture()
		{
			timer.Change( Timeout.Infinite, TimerPeriod );

			// If the fields are already null, as when InitializeCapture(true) follows a
			// toggle-off, the first Dispose throws and the catch swallows it. The graphics is
			// disposed before the bitmap it draws into.
			try
			{
				bitmapGraphics.Dispose();
				bitmapGraphics = null;
				captureBitmap.Dispose();
				captureBitmap = null;
				screenGraphics.Dispose();
				screenGraphics = null;
			}
			catch(Exception)
			{
			}	
		}

		/// <summary>
		/// Both device contexts must be released before the bitmap is cloned. GDI+ objects cannot
		/// be used while their HDC is held. The clone is handed to the picture box so the next
		/// capture does not overwrite the shown image, and the image it replaces is disposed.
		/// </summary>
		private void CaptureScreen(int sourceX, int sourceY)
		{
			try
			{
				System.Threading.Mutex mutex = new Mutex();
				mutex.WaitOne();

				screenDc = screenGraphics.GetHdc();
				bitmapDc = bitmapGraphics.GetHdc();

				// grab screen capture
				BitBlt( bitmapDc, 0, 0, sourceSize, sourceSize, screenDc, sourceX, sourceY, (int)CopyPixelOperation.SourceCopy );
				
				screenGraphics.ReleaseHdc(screenDc);
				bitmapGraphics.ReleaseHdc(bitmapDc);
				Image shownImage = pictureBox.Image;
				// The picture box stretches its image over 128 by 128, so at 4x each screen pixel
				// of the 32 pixel square shows as 4 by 4.
				pictureBox.Image = captureBitmap.Clone() as Image;
				shownImage.Dispose();

				mutex.Close();
			}
			catch(Exception)
			{
			}
		}

		private void ToggleMagnifier()
		{
			// Turning off hides the form before stopping. Turning on rebuilds the capture before
			// isZooming is set, so ticks fired in between return early.
			if( isZooming == true )
			{
				this.isZooming = false;
				this.ShowMagnifier( this.isZooming );
				this.StopCapture();
			}
			else
			{
				this.InitializeCapture( true );
				this.isZooming = true;
				this.ShowMagnifier( this.isZooming );
			}
		}

		private bool IsAutoStartEnabled()
		{
			try
			{
				// The Run value is named after the executable's file name, the text after the last
				// backslash. It counts as enabled only when it holds exactly the current full
				// path; a missing key or value ends up as false.
				string exeName = System.Windows.Forms.Application.ExecutablePath.Substring( System.Windows.Forms.Application.ExecutablePath.LastIndexOf("\\") + 1 );
				RegistryKey runKey = Registry.CurrentUser.OpenSubKey(RunKeyPath);
				bool enabled = ((string)runKey.GetValue( exeName )) == System.Windows.Forms.Application.ExecutablePath;
				runKey.Close();
				return enabled;
			}
			catch(Exception)
			{
				return false;
			}
		}

		private bool SetAutoStart(bool enable)
		{
			try
			{
				string exeName = System.Windows.Forms.Application.ExecutablePath.Substring( System.Windows.Forms.Application.ExecutablePath.LastIndexOf("\\") + 1 );
				RegistryKey runKey = Registry.CurrentUser.OpenSubKey(RunKeyPath, true);
				
				// Disabling when no value exists makes DeleteValue throw, so false is returned and
				// the menu check stays unchanged.
				if( enable == true )
					runKey.SetValue( exeName, System.Windows.Forms.Application.ExecutablePath );
				else
					runKey.DeleteValue( exeName );

				runKey.Flush();
				runKey.Close();
				
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// Unhooking first stops key events; disposing the timer then stops further ticks.
				if (this.keyboardHook != null)
					this.keyboardHook.Unhook();

				if (this.timer != null)
					this.timer.Dispose();

				// Mono's NotifyIcon does not join the container it is given, and its finalizer
				// fails once the exit has closed the display.
				this.trayIcon.Dispose();
					
				if( this.components != null )
					this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MagnifierForm));
			this.labelMousePosition = new System.Windows.Forms.Label();
			this.pictureBox = new CapturePictureBox();
			this.trayMenu = new System.Windows.Forms.ContextMenu();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.menuItemAutoStartup = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuItemZoomFactor = new System.Windows.Forms.MenuItem();
			this.menuItemZoom2x = new System.Windows.Forms.MenuItem();
			this.menuItemZoom4x = new System.Windows.Forms.MenuItem();
			this.menuItemZoom8x = new System.Windows.Forms.MenuItem();
			this.menuItemQualityZoom = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator2 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.SuspendLayout();

			this.labelMousePosition.BackColor = System.Drawing.Color.White;
			this.labelMousePosition.Location = new System.Drawing.Point(1, 130);
			this.labelMousePosition.Name = "labelMousePosition";
			this.labelMousePosition.Size = new System.Drawing.Size(128, 15);
			this.labelMousePosition.TabIndex = 1;

			this.pictureBox.BackColor = System.Drawing.Color.Gray;
			this.pictureBox.QualityZoom = false;
			this.pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox.Image")));
			this.pictureBox.Location = new System.Drawing.Point(1, 1);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(128, 128);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox.TabIndex = 2;
			this.pictureBox.TabStop = false;

			this.trayMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuItemAbout,
																							 this.menuItemAutoStartup,
																							 this.menuItemSeparator1,
																							 this.menuItemZoomFactor,
																							 this.menuItemQualityZoom,
																							 this.menuItemSeparator2,
																							 this.menuItemExit});

			this.menuItemAbout.Index = 0;
			this.menuItemAbout.Text = "&About";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);

			this.menuItemAutoStartup.Index = 1;
			this.menuItemAutoStartup.Text = "Auto &Startup";
			this.menuItemAutoStartup.Click += new System.EventHandler(this.menuItemAutoStartup_Click);

			this.menuItemSeparator1.Index = 2;
			this.menuItemSeparator1.Text = "-";

			this.menuItemZoomFactor.Index = 3;
			this.menuItemZoomFactor.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.menuItemZoom2x,
																							  this.menuItemZoom4x,
																							  this.menuItemZoom8x});
			this.menuItemZoomFactor.Text = "&Zoom Factor";
		
			this.menuItemZoom2x.Index = 0;
			this.menuItemZoom2x.RadioCheck = true;
			this.menuItemZoom2x.Text = "&2 x Zoom";
			this.menuItemZoom2x.Click += new System.EventHandler(this.menuItemZoom2x_Click);

			this.menuItemZoom4x.Checked = true;
			this.menuItemZoom4x.Index = 1;
			this.menuItemZoom4x.RadioCheck = true;
			this.menuItemZoom4x.Text = "&4 x Zoom";
			this.menuItemZoom4x.Click += new System.EventHandler(this.menuItemZoom4x_Click);

			this.menuItemZoom8x.Index = 2;
			this.menuItemZoom8x.RadioCheck = true;
			this.menuItemZoom8x.Text = "&8 x Zoom";
			this.menuItemZoom8x.Click += new System.EventHandler(this.menuItemZoom8x_Click);

			this.menuItemQualityZoom.Index = 4;
			this.menuItemQualityZoom.Text = "Q&uality Zoom";
			this.menuItemQualityZoom.Click += new System.EventHandler(this.menuItemQualityZoom_Click);

			this.menuItemSeparator2.Index = 5;
			this.menuItemSeparator2.Text = "-";

			this.menuItemExit.Index = 6;
			this.menuItemExit.Text = "E&xit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);

			this.trayIcon.ContextMenu = this.trayMenu;
			this.trayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("trayIcon.Icon")));
			this.trayIcon.Text = "xoom";
			this.trayIcon.DoubleClick += new System.EventHandler(this.trayIcon_DoubleClick);

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(130, 146);
			this.ControlBox = false;
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.labelMousePosition);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formMain";
			this.Opacity = 0;
			this.ShowInTaskbar = false;
			this.Text = "xoom";
			this.TopMost = true;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Windows Forms and the clipboard need a single-threaded apartment on the main thread.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			MagnifierForm mainForm = new MagnifierForm();
			Application.Run(mainForm);
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			// aboutForm stays set while the modal dialog is open, so another About click during
			// that time opens nothing. It is cleared once the dialog closes.
			if( this.aboutForm == null )
			{
				this.aboutForm = new AboutForm();
				this.aboutForm.TopMost = true;
				this.aboutForm.ShowDialog();
				this.aboutForm = null;
			}
		}

		private void menuItemZoom2x_Click(object sender, System.EventArgs e)
		{
			// The hook also calls this with null arguments. The factor must be set before
			// InitializeCapture, which derives sourceSize from it.
			this.zoomFactor = 2;
			this.InitializeCapture( true );
			this.menuItemZoom2x.Checked = true;
			this.menuItemZoom4x.Checked = false;
			this.menuItemZoom8x.Checked = false;
		}

		private void menuItemZoom4x_Click(object sender, System.EventArgs e)
		{
			this.zoomFactor = 4;
			this.InitializeCapture( true );
			this.menuItemZoom2x.Checked = false;
			this.menuItemZoom4x.Checked = true;
			this.menuItemZoom8x.Checked = false;
		}

		private void menuItemZoom8x_Click(object sender, System.EventArgs e)
		{
			this.zoomFactor = 8;
			this.InitializeCapture( true );
			this.menuItemZoom2x.Checked = false;
			this.menuItemZoom4x.Checked = false;
			this.menuItemZoom8x.Checked = true;
		}

		private void menuItemAutoStartup_Click(object sender, System.EventArgs e)
		{
			// The check flips only when the registry write succeeds, so it keeps matching the Run
			// entry.
			if( this.SetAutoStart(!menuItemAutoStartup.Checked) )
				this.menuItemAutoStartup.Checked = !this.menuItemAutoStartup.Checked;
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			// Dispose(true) unhooks the keyboard and removes the tray icon before Environment.Exit
			// ends the process.
			this.Hide();
			this.Dispose(true);
			Environment.Exit(0);
		}

		private void trayIcon_DoubleClick(object sender, System.EventArgs e)
		{
			this.ToggleMagnifier();
		}

		private void menuItemQualityZoom_Click(object sender, System.EventArgs e)
		{
			this.menuItemQualityZoom.Checked = !this.menuItemQualityZoom.Checked;
			// The hook's Ctrl+Alt+Left Shift shortcut also comes through this handler.
			this.pictureBox.QualityZoom = this.menuItemQualityZoom.Checked;
		}
	}
}
