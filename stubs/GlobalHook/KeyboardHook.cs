// Stand-in for the GlobalHook library's KeyboardHook, a global low-level keyboard hook on Windows.
// On X11 it polls the whole display's keyboard state, so keys count whichever window has the focus.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GlobalHook
{
	/// <summary>
	/// Reports every key of the X display that goes down or comes up, as the Windows key code a
	/// low-level hook reports. A System.Windows.Forms.Timer polls, so the events arrive on the UI
	/// thread as a Windows hook's do.
	/// </summary>
	public class KeyboardHook
	{
		[DllImport("libX11")]
		private static extern IntPtr XOpenDisplay(IntPtr displayName);
		[DllImport("libX11")]
		private static extern int XCloseDisplay(IntPtr display);
		[DllImport("libX11")]
		private static extern int XQueryKeymap(IntPtr display, byte[] keys);
		[DllImport("libX11")]
		private static extern UIntPtr XkbKeycodeToKeysym(IntPtr display, byte keycode, int group, int level);

		private IntPtr display;
		private byte[] keys = new byte[32];
		private Timer timer = new Timer();

		/// <summary>A key went down.</summary>
		public event KeyEventHandler KeyDown;
		/// <summary>A key came up.</summary>
		public event KeyEventHandler KeyUp;

		/// <summary>
		/// Throws when no X display can be opened, as the program treats a hook it cannot set.
		/// </summary>
		public KeyboardHook()
		{
			this.display = XOpenDisplay( IntPtr.Zero );
			if( this.display == IntPtr.Zero )
				throw new InvalidOperationException( "cannot open the X display" );
			XQueryKeymap( this.display, this.keys );
			this.timer.Interval = 10;
			this.timer.Tick += new EventHandler( this.Poll );
			this.timer.Start();
		}

		/// <summary>
		/// Removes the hook: stops polling and closes the display connection.
		/// </summary>
		public void Unhook()
		{
			this.timer.Stop();
			if( this.display != IntPtr.Zero )
				XCloseDisplay( this.display );
			this.display = IntPtr.Zero;
		}

		/// <summary>
		/// Compares the keymap with the last one, a bit a keycode, and reports each change.
		/// </summary>
		private void Poll(object sender, EventArgs e)
		{
			byte[] now = new byte[32];
			XQueryKeymap( this.display, now );

			for( int code = 8; code < 256; code++ )
			{
				int bit = 1 << (code % 8);
				bool down = (now[code / 8] & bit) != 0;
				if( down == ((this.keys[code / 8] & bit) != 0) )
					continue;

				Keys key = ToKeys( (ulong)XkbKeycodeToKeysym( this.display, (byte)code, 0, 0 ) );
				KeyEventHandler handler = down ? this.KeyDown : this.KeyUp;
				if( key != Keys.None && handler != null )
					handler( this, new KeyEventArgs( key ) );
			}
			this.keys = now;
		}

		/// <summary>
		/// X keysym to Windows key code. Digits share their codes; lower-case letters are 0x20 above.
		/// </summary>
		private static Keys ToKeys(ulong keysym)
		{
			switch( keysym )
			{
				case 0xffe9: return Keys.LMenu;		// Alt_L
				case 0xffea: return Keys.RMenu;		// Alt_R
				case 0xffe3: return Keys.LControlKey;	// Control_L
				case 0xffe4: return Keys.RControlKey;	// Control_R
				case 0xffe1: return Keys.LShiftKey;	// Shift_L
				case 0xffe2: return Keys.RShiftKey;	// Shift_R
				case 0x60: return Keys.Oemtilde;		// grave
			}
			if( keysym >= '0' && keysym <= '9' )
				return (Keys)keysym;
			if( keysym >= 'a' && keysym <= 'z' )
				return (Keys)(keysym - 0x20);
			return Keys.None;
		}
	}
}
