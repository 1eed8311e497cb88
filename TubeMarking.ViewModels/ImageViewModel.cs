/*
 * Loads one image file for preview and export. An SVG file is kept only as text and gets no
 * rendered preview. Any other file is loaded into a GDI bitmap, from which UpdataImageToMode
 * builds the preview ImageSource according to ImageType, Threshold and IsInverseColors. Threshold
 * changes render on a background task that merges rapid requests, while ImageType and
 * IsInverseColors changes render at once on the caller's thread, with a lock keeping the two
 * apart. GetFormatedImage scales and thresholds the same bitmap, saves it in the custom symbol
 * image folder and returns the generated name.
 */
using Norlenex.Symbols;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media;
using Utils;
using Utils.MVVM;

namespace TubeMarking.ViewModels
{
    public class ImageViewModel: ObservableObject
    {       

        /// <summary>
        /// Starts in black-and-white mode with threshold 128 and loads the file at once, so a
        /// preview exists as soon as construction ends.
        /// </summary>
        public ImageViewModel(string filePath)
        {
            FilePath = filePath;
            _threshold = 128;
            _imageType = ImageType.BlackWhite ;
            Initialize();
        }

        /// <summary>
        /// The chained constructor has already loaded and rendered the image; these size limits are
        /// read only by GetFormatedImage.
        /// </summary>
        public ImageViewModel(string filePath, int? maxImageWidth, int?maxImageHeight):this(filePath)
        {            
            _maxImageWidth = maxImageWidth;
            _maxImageHeight = maxImageHeight;
        }

        public string FilePath { get; protected set; }

        /// <summary>
        /// _orignalImage is shown unchanged in Default mode without inversion, while _orignalBitmap
        /// is the source of every processed preview and of the export.
        /// </summary>
        private ImageSource _orignalImage;
        private string _svgContent;
        private bool _isSvg;
        private Bitmap _orignalBitmap;
        private int _threshold;
        private ImageType _imageType;
        private ImageSource _imageSource;

        private void Initialize()
        {
            // The extension test lowercases the path first, so .SVG and .Svg also count as SVG.
            if (!string.IsNullOrWhiteSpace(FilePath) &&
                FilePath.ToLower().EndsWith(".svg"))
            {
                var bytes = System.IO.File.ReadAllBytes(FilePath);
                // SVG files are UTF-8 text, whatever the system code page is.
                SVGContent = System.Text.Encoding.UTF8.GetString(bytes);
                IsSvg = true;
            }
            else
            {
                IsSvg = false;
                // A blank or missing path leaves both originals null; the render below still runs,
                // and any exception it raises is caught and logged inside UpdataImageToMode.
                if (!string.IsNullOrWhiteSpace(FilePath) && System.IO.File.Exists(FilePath))
                {
                    _orignalBitmap = ImageUtil.GetBitmap(FilePath);
                    _orignalImage = ImageUtil.GetImageSource(FilePath);
                }
                UpdataImageToMode();
            }
        }

        public string SVGContent
        {
            get { return _svgContent; }
            set
            {
                if (_svgContent != value)
                {
                    _svgContent = value;
                    this.OnPropertyChanged(() => SVGContent);
                }
            }
        }

        public bool IsSvg
        {
            get { return _isSvg; }
            set
            {
                if (!(_isSvg == value))
                {
                    _isSvg = value;
                    this.OnPropertyChanged(() => IsSvg);
                }
            }
        }

        public int Threshold
        {
            get { return _threshold; }
            set
            {
                if (!(_threshold == value))
                {
                    _threshold = value;
                    this.OnPropertyChanged(() => Threshold);
                    // Unlike the other settings, a Threshold change renders on a background task,
                    // so the new preview arrives later through the ImageSource change
                    // notification.
                    StartUpdateImage();
                }
            }
        }

        /// <summary>
        /// Only these two modes are offered for selection.
        /// </summary>
        private List<ImageType> _imageTypes=new List<ImageType>() { 
            ImageType.Default, ImageType.BlackWhite, 
        };
        public List<ImageType> ImageTypes { get { return _imageTypes; } }

        public ImageType ImageType
        {
            get { return _imageType; }
            set
            {
                if (!(_imageType == value))
                {
                    _imageType = value;
                    // The preview is rebuilt synchronously before the change notifications are
                    // raised.
                    UpdataImageToMode();
                    this.OnPropertyChanged(() => ImageType);
                    this.OnPropertyChanged(() => ImageSource);
                }
            }
        }

        private int _updateFlag = 0;
        private bool _isUpdateTing = false;
        private readonly object _updateLock = new object();
        private readonly object _renderLock = new object();

        /// <summary>
        /// 开始更新图片
        /// </summary>
        private void StartUpdateImage()
        {
            // SVG files have no bitmap preview, so there is nothing to render.
            if (IsSvg) return;
            lock (_updateLock)
            {
                // _updateFlag counts requests; while a worker is already running, a new request
                // only raises the count and returns.
                _updateFlag++;
                if (_isUpdateTing) return;
                _isUpdateTing = true;
            }
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Each pass clears the count before rendering, so requests made during a
                    // render lead to one more pass with the latest Threshold rather than one pass
                    // each: three changes during one render leave the count at 3 and produce a
                    // single further render.
                    while (_updateFlag > 0)
                    {
                        _updateFlag = 0;
                        UpdataImageToMode();
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Log(ex, "");
                }
                // A change that came in after the last pass, while the flag was still set, starts
                // another worker.
                lock (_updateLock)
                {
                    _isUpdateTing = false;
                    if (_updateFlag == 0) return;
                }
                StartUpdateImage();
            });
        }

        /// <summary>
        /// Assigned from the background worker as well as from the UI thread, which is why rendered
        /// sources are frozen before they are stored.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                return _imageSource;
            }
            protected set
            {
                if (!object.Equals(_imageSource, value))
                {
                    _imageSource = value;
                    this.OnPropertyChanged(() => ImageSource);
                }
            }
        }

        private void UpdataImageToMode()
        {
            // The worker and the UI thread both render from the one GDI bitmap, which does not
            // allow two users at once.
            lock (_renderLock)
            {
                try
                {
                    // Black-and-white mode thresholds the original, and if inversion is on it
                    // inverts the thresholded copy and disposes the intermediate bitmap.
                    if (this.ImageType == ImageType.BlackWhite)
                    {
                        Bitmap bm = _orignalBitmap;
                        var bm1 = ImageUtil.GetWhiteBlackBitmap(bm, Threshold);
                        if (IsInverseColors)
                        {
                            bm = ImageUtil.GetInverseColorsBitmap(bm1);
                            bm1.Dispose();
                            bm1 = bm;
                        }
                        var imageSource = ImageUtil.ToImageSource(bm1);
                        // A frozen WPF ImageSource can be read from threads other than the one
                        // that created it, which the background render depends on.
                        if (imageSource != null) imageSource.Freeze();
                        ImageSource = imageSource;
                        // Only the ImageSource is kept; the working bitmap is disposed once it has
                        // been converted.
                        if (bm1 != null) bm1.Dispose();
                    }
                    else
                    {
                        // Default mode with inversion is reached only when ImageType is switched
                        // back to Default after inversion was turned on, because the ImageType
                        // setter leaves IsInverseColors as it is.
                        if (IsInverseColors)
                        {
                            var bm1 = ImageUtil.GetInverseColorsBitmap(_orignalBitmap);
                            var imageSource = ImageUtil.ToImageSource(bm1);
                            if (imageSource != null) imageSource.Freeze();
                            ImageSource = imageSource;
                            if (bm1 != null) bm1.Dispose();
                        }
                        else
                        {
                            // Without inversion, the preview is the unprocessed source loaded from
                            // the file.
                            ImageSource = _orignalImage;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Log(ex, "");
                }
            }
        }

        private bool _isInverseColors;
        /// <summary>
        /// 反转颜色
        /// </summary>
        public bool IsInverseColors
        {
            get { return _isInverseColors; }
            set
            {
                if (!(_isInverseColors == value))
                {
                    _isInverseColors = value;
                    this.OnPropertyChanged(() => IsInverseColors);

                    //如果为反白显示，必须为二值化才会有效果，因此自动设置为黑白库
                    if (_isInverseColors)
                    {
                        // When the mode actually changes, this assignment already re-renders
                        // through the ImageType setter; the call below renders in every case.
                        this.ImageType = ImageType.BlackWhite;
                        this.OnPropertyChanged(() => ImageType);
                    }
                    UpdataImageToMode();
                }
            }
        }

        private int? _maxImageWidth = null;
        private int? _maxImageHeight = null;
        /// <summary>
        /// Fixed export limits: height at most 128 pixels, and no width limit unless the caller
        /// supplied one.
        /// </summary>
        private readonly int? _actualMaxImageWidth = null;
        private readonly int? _actualMaxImageHeight = 128;

        /// <summary>
        /// 获取xml格式化后的图片
        /// </summary>
        /// <returns></returns>
        public string GetFormatedImage()
        {
            // Height is the smaller of 128 and the caller's limit, width follows from the aspect
            // ratio and is then capped, and height is recomputed from the final width. A 400×200
            // bitmap with a width limit of 100 gives height 128, rate 0.64, width 256, capped to
            // 100, rate 0.25, height 50.
            var height = _actualMaxImageHeight.Value;
            if (_maxImageHeight.HasValue)
                height = Math.Min(height, _maxImageHeight.Value);
            // Needs a loaded bitmap; for an SVG file _orignalBitmap is null.
            var rate = height * 1.0 / _orignalBitmap.Height;
            var width = (int)Math.Round(_orignalBitmap.Width * rate);
            if (_actualMaxImageWidth.HasValue)
                width = Math.Min(width, _actualMaxImageWidth.Value);
            if (_maxImageWidth.HasValue)
                width = Math.Min(width, _maxImageWidth.Value);
            rate = width * 1.0 / _orignalBitmap.Width;
            height = (int)Math.Round(_orignalBitmap.Height * rate);
            var bm = ImageUtil.Resize(_orignalBitmap, width, height);
            // The saved image is always thresholded, whatever ImageType is set to, and inverted
            // when IsInverseColors is set, as in the preview.
            var bm1 = ImageUtil.GetWhiteBlackBitmap(bm, _threshold);
            bm.Dispose();
            if (IsInverseColors)
            {
                bm = ImageUtil.GetInverseColorsBitmap(bm1);
                bm1.Dispose();
                bm1 = bm;
            }

            // Replacing the GUID's hyphens with '0' gives a 36-character name. The returned value
            // has no extension, while the file on disk ends in .bmp.
            string guid = System.Guid.NewGuid().ToString().Replace("-", "0");
            var fileName = guid + ".bmp";
            // The file goes into the directory SymbolsManager reports for custom images, which is
            // created if missing.
            var folderPath = SymbolsManager.GetCustomImageDirectory();
            if (!System.IO.Directory.Exists(folderPath))
            {
                System.IO.Directory.CreateDirectory(folderPath);
            }
            var filePath = System.IO.Path.Combine(folderPath, fileName);
            bm1.Save(filePath);
            bm1.Dispose();

            return guid;
        }

    }
}
