using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Obrovio.Common;

namespace Obrovio.CMS.Gallery
{

    /// <summary>
    /// Image transitions effects for Lightbox script.
    /// </summary>
    public enum ImageTransition
    {
        /// <summary>No effect.</summary>
        none,
        /// <summary>Fast fade effect.</summary>
        fade,
        /// <summary>Slow fade effect.</summary>
        elastic,
        /// <summary>Silk effect.</summary>
        silk,
        /// <summary>Looks like surface of the roller blind.</summary>
        hslide,
        /// <summary>Looks like ladder.</summary>
        vslide,
        /// <summary>Hexagon effect.</summary>
        hexa,
        /// <summary>Clippy effect.</summary>
        clip,
        /// <summary>Page curling effect.</summary>
        curl,
        /// <summary>Ease-out effect.</summary>
        easeout,
        /// <summary>Mechanic effect.</summary>
        mechanic
    }

    /// <summary>
    /// Scrolling particularly for Lightbox script.
    /// </summary>
    public enum Scrolling
    {
        /// <summary>Image auto-scrolling.</summary>
        auto,
        /// <summary>Yes.</summary>
        yes,
        /// <summary>No.</summary>
        no
    }

    /// <summary>
    /// Title position for Lightbox script.
    /// </summary>
    public enum TitlePosition
    {
        /// <summary>Inside image frame.</summary>
        inside,
        /// <summary>Top of image frame.</summary>
        top,
        /// <summary>Floating under the image.</summary>
        @float,
        /// <summary>Outside image frame.</summary>
        outside,
        /// <summary>Top of lightbox window.</summary>
        over
    }

    /// <summary>
    /// Gallery image types.
    /// </summary>
    public enum GalleryImageType
    {
        A,
        B,
        C
    }

    /// <summary>
    /// Gallery options.
    /// </summary>
    [Serializable]
    public class GalleryOptions
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public GalleryOptions()
        {
        }

        #endregion

        #region Constants

        /// <summary>
        /// The C_ constants are defaults for options left null. They are not applied in this file.
        /// </summary>
        internal const ImageTransition C_TransitionIn = ImageTransition.none;

        internal const ImageTransition C_TransitionOut = ImageTransition.none;

        internal const int C_Padding = 10;

        internal const int C_Margin = 20;

        internal const bool C_Opacity = false;

        internal const bool C_Modal = false;

        internal const bool C_Cyclic = false;

        internal const bool C_AutoScale = true;

        internal const bool C_AutoDimensions = true;

        internal const bool C_CenterOnScroll = false;

        internal const bool C_HideOnOverlayClick = true;

        internal const bool C_HideOnContentClick = false;

        /// <summary>
        /// Overlay opacity default, on a 0 to 1 scale.
        /// </summary>
        internal const decimal C_OverlayOpacity = 0.3m;

        internal const bool C_OverlayShow = true;

        internal const bool C_TitleShow = true;

        internal const Scrolling C_Scrolling = Obrovio.CMS.Gallery.Scrolling.auto;

        internal const TitlePosition C_TitlePosition = Obrovio.CMS.Gallery.TitlePosition.inside;

        internal const bool C_ShowCloseButton = true;

        internal const bool C_ShowNavArrows = true;

        /// <summary>
        /// By default thumbnails use type C and the full-size view uses type A.
        /// </summary>
        internal const GalleryImageType C_ThumbnailImageType = GalleryImageType.C;

        internal const GalleryImageType C_FullSizeImageType = GalleryImageType.A;

        internal const bool C_EnableEscapeButton = true;

        #endregion

        #region Properties

        /// <summary>
        /// Set or get in image transition.
        /// </summary>
        public ImageTransition? TransitionIn { get; set; }

        /// <summary>
        /// Set or get out image transition.
        /// </summary>
        public ImageTransition? TransitionOut { get; set; }

        /// <summary>
        /// Set or get padding in pixels.
        /// </summary>
        public int? Padding { get; set; }

        /// <summary>
        /// Set or get margin in pixels.
        /// </summary>
        public int? Margin { get; set; }

        /// <summary>
        /// Set or get opacity.
        /// </summary>
        public bool? Opacity { get; set; }

        /// <summary>
        /// If 'true' then it reacts only on clicking close button.
        /// </summary>
        public bool? Modal { get; set; }

        /// <summary>
        /// If 'true' clicking the next button on the last image
        /// navigates to the first image in the set; if 'false' hides the next button.
        /// 'hideOnContentClick' has to be set to 'false' in order to be able to use this.
        /// </summary>
        public bool? Cyclic { get; set; }

        /// <summary>
        /// If 'true' the lightbox size adjusts to the size of image.
        /// </summary>
        public bool? AutoScale { get; set; }

        /// <summary>
        /// Set or get auto dimensions.
        /// </summary>
        public bool? AutoDimensions { get; set; }

        /// <summary>
        /// If 'true' made user scroll to lightbox center.
        /// </summary>
        public bool? CenterOnScroll { get; set; }

        /// <summary>
        /// If 'true' hide the lightbox when clicking on the transparent overlay.
        /// </summary>
        public bool? HideOnOverlayClick { get; set; }

        /// <summary>
        /// If 'true' hide the lightbox when clicking on image,
        /// set 'false' to prevent interference with the 'navbuttons' ('modal' overrides this).
        /// </summary>
        public bool? HideOnContentClick { get; set; }

        /// <summary>
        /// Set or get overlay opacity.
        /// </summary>
        public decimal? OverlayOpacity { get; set; }

        /// <summary>
        /// Set or get overlay color.
        /// </summary>
        public string OverlayColor { get; set; }

        /// <summary>
        /// If 'true' display overlay on images with title
        /// ('titleShow' has to be set to 'true' in order to be able to use this).
        /// </summary>
        public bool? OverlayShow { get; set; }

        /// <summary>
        /// If 'true' show the image caption.
        /// </summary>
        public bool? TitleShow { get; set; }

        /// <summary>
        /// Set or get scrolling.
        /// </summary>
        public Scrolling? Scrolling { get; set; }

        /// <summary>
        /// Set or get width.
        /// </summary>
        public int? Width { get; set; }

        /// <summary>
        /// Set or get height.
        /// </summary>
        public int? Height { get; set; }

        /// <summary>
        /// Set or get image title position.
        /// </summary>
        public TitlePosition? TitlePosition { get; set; }

        /// <summary>
        /// Set or get client-side image show.
        /// </summary>
        public string ClientImageShow { get; set; }

        /// <summary>
        /// Set or get before load image.
        /// </summary>
        public string ClientOnStart { get; set; }

        /// <summary>
        /// Set or get cancel image.
        /// </summary>
        public string ClientOnCancel { get; set; }

        /// <summary>
        /// Set or get image complete load.
        /// </summary>
        public string ClientOnComplete { get; set; }

        /// <summary>
        /// Set or get image cleanup.
        /// </summary>
        public string ClientOnCleanup { get; set; }

        /// <summary>
        /// Set or get after update image.
        /// </summary>
        public string ClientOnClosed { get; set; }

        /// <summary>
        /// Image type of thumbnail.
        /// </summary>
        public GalleryImageType? ThumbnailImageType { get; set; }

        /// <summary>
        /// Set or get full size image type.
        /// </summary>
        public GalleryImageType? FullSizeImageType { get; set; }

        /// <summary>
        /// Set or get show close button.
        /// </summary>
        public bool? ShowCloseButton { get; set; }

        /// <summary>
        /// Set or get show nav arrows.
        /// </summary>
        public bool? ShowNavArrows { get; set; }

        /// <summary>
        /// Set or get enable escape button.
        /// </summary>
        public bool? EnableEscapeButton { get; set; }

        /// <summary>
        /// Tells if to resize image B (0 = custom size).
        /// </summary>
        public bool? UseCustomSizeB { get; set; }

        /// <summary>
        /// Tells if to resize image C (0 = custom size).
        /// </summary>
        public bool? UseCustomSizeC { get; set; }

        /// <summary>
        /// Size of image B.
        /// </summary>
        public Size SizeB { get; set; }
        /// <summary>
        /// Size of image C.
        /// </summary>
        public Size SizeC { get; set; }
        /// <summary>
        /// Tells if to crop image B.
        /// </summary>
        public bool? CropB { get; set; }
        /// <summary>
        /// Tells if to crop image C.
        /// </summary>
        public bool? CropC { get; set; }

        #endregion

        #region Methods

        #region Private

        /// <summary>
        /// Serializes to UTF-8 XML text. The result starts with an XML declaration, which Update
        /// passes to an XmlReader.
        /// </summary>
        internal string Serialize()
        {
            string output;
            var xs = new XmlSerializer(typeof(GalleryOptions));
            MemoryStream s = new MemoryStream();
            xs.Serialize(s, this);
            s.Position = 0;
            output = Encoding.UTF8.GetString(s.ToArray());
            s.Dispose();
            s = null;

            return output;
        }

        internal static GalleryOptions Deserialize(string obj)
        {
            object deserializationObject;

            MemoryStream s = null;

            // Null or empty input gives a default options object, never null.
            if (obj != null && obj.Length > 0)
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(GalleryOptions));

                try
                {
                    s = new MemoryStream(Encoding.UTF8.GetBytes(obj));
                    s.Position = 0;
                    deserializationObject = deserializer.Deserialize(s);

                    if (deserializationObject != null)
                    {
                        // A root element of another type would make the serializer throw. The
                        // result is then default options, not null.
                        return deserializationObject as GalleryOptions;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    // Malformed XML is logged and replaced by defaults, so one bad row cannot
                    // break loading a gallery.
                    Common.Debugger.Debug(ex);

                    return new GalleryOptions();
                }
                finally
                {
                    if (s != null) s.Dispose();
                    s = null;
                }
            }
            else
            {
                return new GalleryOptions();
            }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Identifies one image and which thumb type it means. The default value has HasValue false and
    /// ImageId 0.
    /// </summary>
    internal struct ImageSelector
    {
        internal ImageSelector(int imageId, char pathType)
            : this()
        {
            HasValue = true;
            ImageId = imageId;
            PathType = pathType;
        }
        internal ImageSelector(int imageId, string pathType)
            : this()
        {
            HasValue = true;
            ImageId = imageId;
            // An empty path type falls back to 'A'. A null string throws NullReferenceException.
            PathType = pathType.Length > 0 ? pathType[0] : 'A';
        }
        internal int ImageId { get; private set; }
        internal char PathType { get; private set; }

        internal bool HasValue { get; private set; }
    }
}
