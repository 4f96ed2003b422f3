/*
 * Turns a floorplan icon view model into drawing settings for an IconDecorator.
 * GetCreationParameters passes a bounding rectangle only when DbIconScreen.IsPositioned accepts
 * the width and height, and Rect.Empty otherwise. SetProperties sets tint, opacity, image and
 * caption for every icon, then adds either a device footer and outline or a navigation line
 * colour, depending on the subtype.
 */
using System.Windows;
using Matrix.Common;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool {
    internal sealed class IconDataContextProxy : IIconDataContextProxy {
        /// <summary>
        /// Icons marked as cut are drawn at 128 of 255 alpha, roughly half opacity.
        /// </summary>
        private const byte CutAlpha = 128;

        public IconCreationParameters GetCreationParameters( object dataContext ) {
            var icon = (FloorplanIconViewModel) dataContext;

            return DbIconScreen.IsPositioned( icon.Width, icon.Height )
                ? new IconCreationParameters( icon.Caption, new Rect( icon.Left, icon.Top, icon.Width, icon.Height ), icon.ImageFilePath, null, null )
                : new IconCreationParameters( icon.Caption, Rect.Empty, icon.ImageFilePath, null, null );
        }

        public void SetProperties( IconDecorator iconDecorator, object dataContext ) {
            var icon = (FloorplanIconViewModel) dataContext;

            iconDecorator.SetTint( icon.IsSimulatingEvent, icon.EventColor );
            iconDecorator.SetAlpha( icon.IsCut ? CutAlpha : byte.MaxValue );
            iconDecorator.SetImageFilePath( icon.ImageFilePath );
            iconDecorator.SetCaption( icon.Caption );

            if ( icon is FloorplanDeviceIconViewModel deviceIcon ) {
                iconDecorator.SetFooter1( deviceIcon.IsSimulatingEvent ? "Sample Event Text".Translate( 10804 ) : string.Empty );
                iconDecorator.SetOutline( deviceIcon.IsSimulatingEvent, deviceIcon.EventColor );
            } else if ( icon is FloorplanNavigationIconViewModel navigationIcon ) {
                // Navigation icons take the event colour while simulating, and their area border
                // colour otherwise.
                iconDecorator.SetLineColor( navigationIcon.IsSimulatingEvent ? navigationIcon.EventColor : navigationIcon.NavigationAreaBorderColor );
            }
        }
    }
}
