/*
 * Stand-ins for the Windows calls of MagnifierForm that Mono on X11 lacks or gets wrong:
 * user32's FindWindow and gdi32's CreateDC and BitBlt. Magnifier.exe.config maps them here.
 * X11 has no Windows window classes, so FindWindow matches the title alone.
 */
#include <string.h>
#include <X11/Xlib.h>

typedef struct _cairo cairo_t;
typedef struct _cairo_surface cairo_surface_t;
cairo_surface_t *cairo_get_target( cairo_t *context );
void cairo_surface_flush( cairo_surface_t *surface );
void cairo_surface_mark_dirty_rectangle( cairo_surface_t *surface, int x, int y, int width, int height );
void cairo_set_operator( cairo_t *context, int op );
void cairo_set_source_surface( cairo_t *context, cairo_surface_t *surface, double x, double y );
void cairo_rectangle( cairo_t *context, double x, double y, double width, double height );
void cairo_fill( cairo_t *context );

/* A libgdiplus graphics, which is what an HDC is here, begins with its backend and cairo context. */
typedef struct { int backend; cairo_t *context; } GpGraphics;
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
 * and BitBlt below copies from it. The display stays open, as the graphics draws from it.
 */
GpGraphics *CreateDC( const char *driver, const char *device, const char *output, void *initData )
{
	static Display *display;
	GpGraphics *graphics = NULL;

	if( display == NULL )
		display = XOpenDisplay( NULL );
	if( display == NULL || GdipCreateFromXDrawable_linux( DefaultRootWindow( display ), display, &graphics ) != 0 )
		return NULL;
	return graphics;
}

/*
 * Copies as libgdiplus's BitBlt does, but first tells cairo that the screen changed outside it:
 * cairo keeps a copy of an X window it reads, and the capture would stay the first one.
 */
int BitBlt( GpGraphics *dest, int x, int y, int width, int height, GpGraphics *source, int xSource, int ySource, unsigned int rop )
{
	cairo_surface_t *screen = cairo_get_target( source->context );

	if( rop != 0x00CC0020 )		/* SRCCOPY, the only one libgdiplus knows */
		return 0;
	cairo_surface_flush( screen );
	cairo_surface_mark_dirty_rectangle( screen, xSource, ySource, width, height );
	cairo_set_operator( dest->context, 1 );		/* CAIRO_OPERATOR_SOURCE */
	cairo_set_source_surface( dest->context, screen, x - xSource, y - ySource );
	cairo_rectangle( dest->context, x, y, width, height );
	cairo_fill( dest->context );
	return 1;
}
