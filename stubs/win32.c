/*
 * Stand-ins for the two Windows calls of MagnifierForm that Mono on X11 lacks:
 * user32's FindWindow and gdi32's CreateDC. Magnifier.exe.config maps them here.
 * X11 has no Windows window classes, so FindWindow matches the title alone.
 */
#include <string.h>
#include <X11/Xlib.h>

typedef void GpGraphics;
int GdipCreateFromXDrawable_linux( Drawable drawable, Display *display, GpGraphics **graphics );

/* Depth-first search below window for one whose title (WM_NAME) equals title. */
static Window FindTitled( Display *display, Window window, const char *title )
{
	Window root, parent, *children, found = 0;
	unsigned int count, i;
	char *name;

	if( XFetchName( display, window, &name ) )
	{
		if( strcmp( name, title ) == 0 )
			found = window;
		XFree( name );
	}

	if( found == 0 && XQueryTree( display, window, &root, &parent, &children, &count ) )
	{
		for( i = 0; i < count && found == 0; i++ )
			found = FindTitled( display, children[i], title );
		if( children )
			XFree( children );
	}
	return found;
}

/* The id of a window of the X display titled windowName, else 0. */
int FindWindow( const char *className, const char *windowName )
{
	Display *display = XOpenDisplay( NULL );
	Window found;

	if( display == NULL )
		return 0;
	found = FindTitled( display, DefaultRootWindow( display ), windowName );
	XCloseDisplay( display );
	return (int)found;
}

/*
 * A libgdiplus graphics of the whole screen (the X root window): Graphics.FromHdc takes it,
 * and Mono's BitBlt copies from it. The display stays open, as the graphics draws from it.
 */
void *CreateDC( const char *driver, const char *device, const char *output, void *initData )
{
	static Display *display;
	GpGraphics *graphics = NULL;

	if( display == NULL )
		display = XOpenDisplay( NULL );
	if( display == NULL || GdipCreateFromXDrawable_linux( DefaultRootWindow( display ), display, &graphics ) != 0 )
		return NULL;
	return graphics;
}
