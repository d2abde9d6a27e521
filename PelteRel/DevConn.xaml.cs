/*
 * Shows one step's picture, either as an SVG from a Uri or as a raster ImageSource, with a check
 * circle that appears once the step is complete. IsSVG is read only inside the two source setters,
 * so it must be set before assigning a source; changing it later does not swap what is already
 * displayed.
 */
using SharpVectors.Converters;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PelteRel
{
    /// <summary>
    /// Interaction logic for DevConn.xaml
    /// </summary>
    public partial class DevConn : UserControl
    {
        private bool issvg = true;

        public DevConn()
        {
            InitializeComponent();
            // The check circle stays hidden until StepComplete is set to true.
            checkcircle.Visibility = Visibility.Hidden;
        }


        public bool IsSVG
        {
            get { return issvg; }
            set { issvg = value; }
        }

        private Uri svgsource;
        private bool complete = false;
        private Color coverlayercolor;
        private ImageSource imagesource;

        public ImageSource Imagesource
        {
            get { return imagesource; }
            set 
            { 
                imagesource = value;
                // In SVG mode the image is stored but never displayed.
                if (!issvg)
                {
                    imagesteppic.Source = imagesource;

                    imagesteppic.Visibility = Visibility.Visible; svgsteppic.Visibility = Visibility.Hidden;

                    // Sources that are not bitmaps skip the height rule and keep any earlier
                    // MaxHeight.
                    var bitmap = imagesource as BitmapSource;
                    if (bitmap != null)
                    {
                        // Uses integer division: 400x150 gives 200 > 150, so the height is capped
                        // at 132; 300x200 gives 150, not over 200, so MaxHeight becomes 200.
                        if (bitmap.PixelWidth / 2 > bitmap.PixelHeight)
                        {
                            imagesteppic.MaxHeight = 132;
                            
                        }
                        else
                        {
                            imagesteppic.MaxHeight = bitmap.PixelHeight;
                        }
                    }
                }
            }
        }

        public Uri SVGSource
        {
            get { return svgsource; }
            set 
            { 
                svgsource = value;
                // In raster mode the Uri is only stored.
                if (issvg)
                {
                    svgsteppic.Source = svgsource; svgsteppic.Visibility = Visibility.Visible;


                    imagesteppic.Visibility = Visibility.Hidden;
                }
            }
        }



        public bool StepComplete
        {
            get { return complete; }
            set
            {
                complete = value;
                if (complete)
                {
                    checkcircle.Visibility = Visibility.Visible;
                }
                else
                {
                    checkcircle.Visibility = Visibility.Hidden;
                }
            }
        }

    }
}
