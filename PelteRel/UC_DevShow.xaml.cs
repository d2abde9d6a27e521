using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PelteRel
{
    /// <summary>
    /// UC_DevShow.xaml 的交互逻辑
    /// </summary>
    public partial class UC_DevShow : UserControl
    {
        private string _devProductName;
        private ImageSource _devImageSource;
        private string _description;

        public UC_DevShow()
        {
            InitializeComponent();
        }

        public string DevProductName {
            get
            {
                return this._devProductName;
            }
            set
            {
                // The name is stored upper-cased, so the getter returns capitals, not the text
                // passed in. Null clears it.
                this._devProductName = value?.ToUpper();
                this.label_devname.Text = this._devProductName;
            }
        }

        // 圖片來源
        public ImageSource DevImageSource {
            set
            {
                this._devImageSource = value;
                this.image_dev.Source = this._devImageSource;
            }
            get
            {
                return this._devImageSource;
            }

        }

        /// <summary>
        /// 产品描述
        /// </summary>
        public string Description {
            get
            {
                return this._description;
            }
            set
            {
                // Unlike the name, the original casing is kept and only the shown text is
                // upper-cased. Null clears it.
                this._description = value;
                lb_description.Text = this._description?.ToUpper();
            }
        }
    }
}
