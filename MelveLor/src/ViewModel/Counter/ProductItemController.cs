/*
 * View model for one product tile. It listens to its Product's PropertyChanged and to
 * Global.Setting. A product change calls UpdateDelay, which queues Update to run when the
 * application is idle. Update sets visibility, the flag text, the image and the sold-out figures.
 * The image is fetched and resized on the thread pool, then assigned on the dispatcher. A
 * ProductsOfShopping change recomputes the sold-out figures at once. Assigning Product alone does
 * not refresh these values; they change when UpdateDelay or SetSoldOut runs or the product raises
 * a change. Dispose removes both handlers.
 */
namespace MelveLor.ViewModel.Counter
{
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using Selvania.Common;
    using Selvania.Model;
    using MelveLor.Command;
    using MelveLor.View.Counter;

    /// <summary>
    /// 商品控件控制器
    /// </summary>
    public sealed class ProductItemController : ViewModelBase, IDisposable
    {
        private Product product;
        private Visibility visibilityOfAdd;
        private Visibility visibilityOfProduct;
        private Visibility visibilityOfSoldOut;
        private BitmapImage image;
        private BitmapImage imageOfSoldOut;
        private string flagTxt;
        private string soldOutLabel;
        private decimal soldOutValue;
        private decimal countOfShopping;
        private ProductItem productItem;
        /// <summary>
        /// True when the tile is on the sold-out page; there the overlay is never shown.
        /// </summary>
        private bool onSoldOut;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="productItem">其他视图</param>
        /// <param name="onSoldOut">当前页是否为沽清页</param>
        public ProductItemController(ProductItem productItem, bool onSoldOut = false)
        {
            this.productItem = productItem;
            this.onSoldOut = onSoldOut;
        }

        #region Property

        /// <summary>
        /// 商品
        /// </summary>
        public Product Product
        {
            get { return product; }
            set
            {
                // Assigning the same instance again skips all rewiring.
                if (product == value) return;
                if (product != null) product.PropertyChanged -= OnProductChanged;
                // The handler is removed first so that reassigning Product does not leave a second
                // subscription.
                Global.Setting.PropertyChanged -= OnSettingChanged;
                Set(ref product, value, q => q.Product);
                if (product != null) product.PropertyChanged += OnProductChanged;
                // The tile listens to the settings only while it holds a product.
                if (product != null) Global.Setting.PropertyChanged += OnSettingChanged;
            }
        }
        /// <summary>
        /// 添加提示是否显示
        /// </summary>
        public Visibility VisibilityOfAdd
        {
            get { return visibilityOfAdd; }
            set { Set(ref visibilityOfAdd, value, q => q.VisibilityOfAdd); }
        }
        /// <summary>
        /// 商品是否显示
        /// </summary>
        public Visibility VisibilityOfProduct
        {
            get { return visibilityOfProduct; }
            set { Set(ref visibilityOfProduct, value, q => q.VisibilityOfProduct); }
        }
        /// <summary>
        /// 沽清是否显示
        /// </summary>
        public Visibility VisibilityOfSoldOut
        {
            get { return visibilityOfSoldOut; }
            set { Set(ref visibilityOfSoldOut, value, q => q.VisibilityOfSoldOut); }
        }
        /// <summary>
        /// 商品图片
        /// </summary>
        public BitmapImage Image
        {
            get { return image; }
            set { Set(ref image, value, q => q.Image); }
        }
        /// <summary>
        /// 沽清图片
        /// </summary>
        public BitmapImage ImageOfSoldOut
        {
            get { return imageOfSoldOut; }
            set { Set(ref imageOfSoldOut, value, q => q.ImageOfSoldOut); }
        }
        /// <summary>
        /// 商品标志文本
        /// </summary>
        public string FlagTxt
        {
            get { return flagTxt; }
            set { Set(ref flagTxt, value, q => q.FlagTxt); }
        }
        /// <summary>
        /// 沽清标识
        /// </summary>
        public string SoldOutLabel
        {
            get { return soldOutLabel; }
            set { Set(ref soldOutLabel, value, q => q.SoldOutLabel); }
        }
        /// <summary>
        /// 沽清 数量
        /// </summary>
        public decimal SoldOutValue
        {
            get { return soldOutValue; }
            set { Set(ref soldOutValue, value, q => q.SoldOutValue); }
        }
        /// <summary>
        /// 下单情况下商品数量
        /// </summary>
        public decimal CountOfShopping
        {
            get { return countOfShopping; }
            set { Set(ref countOfShopping, value, q => q.CountOfShopping); }
        }

        #endregion

        /// <summary>
        /// 延时刷新
        /// 延时是为了忽略频繁的刷新
        /// </summary>
        public void UpdateDelay()
        {
            // The task name is built from this instance's hash code, so each tile queues its own
            // named refresh.
            DispatcherHelper.RunWhenApplicationIdle(new DelegateInfo()
            {
                Name = "刷新界面" + this.GetHashCode(),
                Task = new Action(Update)
            });
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Both handlers are detached, but the fields are kept; assigning Product again later
            // would attach them again.
            if (Product != null)
                Product.PropertyChanged -= OnProductChanged;
            Global.Setting.PropertyChanged -= OnSettingChanged;
        }

        /// <summary>
        /// 商品变化时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnProductChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateDelay();
        }

        /// <summary>
        /// 购物车变化时刷新沽清剩余数量
        /// </summary>
        void OnSettingChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other setting changes, such as WithoutImage, do not refresh the tile here.
            if (e.PropertyName == nameof(Setting.ProductsOfShopping))
                SetSoldOut();
        }

        #region UpdateView

        /// <summary>
        /// 刷新界面
        /// </summary>
        void Update()
        {
            // The two visibilities are opposites: an empty slot shows the add prompt and a filled
            // slot shows the product.
            VisibilityOfAdd = Product == null ? Visibility.Visible : Visibility.Hidden;
            VisibilityOfProduct = Product != null ? Visibility.Visible : Visibility.Hidden;
            SetFlagTxt();
            LoadImage();
            SetSoldOut();
        }

        /// <summary>
        /// 刷新界面 - 图片
        /// </summary>
        void LoadImage()
        {
            // Falls back to the default image when images are turned off, there is no product, or
            // Images is empty.
            if (Global.Setting.WithoutImage || Product == null || string.IsNullOrEmpty(Product.Images))
            {
                Image = PublicResources.DefaultImageOfProduct;
                return;
            }
            // Images holds JSON. The code of its first entry is read with the path "[0].code", and
            // a null result falls back to the default image.
            var json = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JToken>(Product.Images);
            var img = json.GetValue<string>("[0].code");
            if (img == null)
            {
                Image = PublicResources.DefaultImageOfProduct;
                return;
            }
            // The download and the 90x90 resize run on a pool thread. The result is applied
            // through the dispatcher at ApplicationIdle priority, because the bound properties
            // belong to the UI thread.
            ThreadPool.QueueUserWorkItem(a =>
            {
                // The URL is Global.ImagesUrl followed directly by the code.
                ResultInfo<Uri> loadImageResult = ImageHelper.LoadImage(Global.ImagesUrl + img, stream =>
                    ImageHelper.ResizeImage(stream, 90, 90)
                );
                DispatcherHelper.BeginInvoke(() =>
                {
                    if (!loadImageResult.IsSucc)
                    {
                        Image = PublicResources.DefaultImageOfProduct;
                        return;
                    }
                    // On success Data holds the Uri that the new BitmapImage is built from.
                    Image = new BitmapImage(loadImageResult.Data);
                }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            });
        }

        /// <summary>
        /// 刷新界面 - 标志文本
        /// </summary>
        void SetFlagTxt()
        {
            // The set marker wins: a product with ProductType 2 shows "套" even if its
            // PricingMethod is ByWeight.
            if (Product == null)
                FlagTxt = null;
            else if (Product.ProductType == 2)
                FlagTxt = "套";
            else if (Product.PricingMethod == PricingMethod.ByWeight)
                FlagTxt = "称";
            else
                FlagTxt = null;
        }

        /// <summary>
        /// 刷新界面 - 沽清
        /// </summary>
        public void SetSoldOut()
        {
            // An empty slot clears the label, count and overlay; ImageOfSoldOut keeps its last
            // value.
            if (Product == null)
            {
                SoldOutLabel = null;
                SoldOutValue = 0;
                VisibilityOfSoldOut = Visibility.Hidden;
                CountOfShopping = 0;
                return;
            }
            // The cart is looked up by OnlineId. When the product is not in the cart,
            // FirstOrDefault gives a default pair, so the count is 0.
            CountOfShopping = Global.Setting.ProductsOfShopping.FirstOrDefault(q => q.Key == Product.OnlineId).Value;
            // Only products that CanSoldOut accepts get a remaining count.
            if (DataHelper.CanSoldOut(Product.OnlineId))//可以在沽清中显示，执行沽清business
            {
                // IsSoldOut chooses which remaining quantity is shown: the sold-out quota or the
                // stock.
                if (Product.IsSoldOut)
                {//自动沽清
                    SoldOutLabel = "沽清";
                    ImageOfSoldOut = PublicResources.ImageOfSoldOut;
                    // Example: QuantityOfSoldOut 10 with 3 in the cart gives 7.
                    SoldOutValue = Product.QuantityOfSoldOut - CountOfShopping;
                }
                else
                {//库存
                    SoldOutLabel = "库";
                    ImageOfSoldOut = PublicResources.ImageOfOutOfStock;
                    // Example: stock 5 with 5 in the cart gives 0, so the overlay is shown unless
                    // onSoldOut is set.
                    SoldOutValue = Product.QuantityOfStock - CountOfShopping;
                }
                // The overlay shows only when nothing remains, and it is always hidden on the
                // sold-out page itself.
                if (onSoldOut || SoldOutValue > 0)
                    VisibilityOfSoldOut = Visibility.Hidden;
                else
                    VisibilityOfSoldOut = Visibility.Visible;
            }
            else
            {
                // SoldOutLabel and ImageOfSoldOut keep their earlier values here; only the count
                // and the overlay are reset.
                SoldOutValue = 0;
                VisibilityOfSoldOut = Visibility.Hidden;
            }
        }

        #endregion
    }
}
