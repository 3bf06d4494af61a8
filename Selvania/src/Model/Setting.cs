/*
 * Holds the logged-in shop's session: the token and account, the acting clerk, mode switches, and
 * in-memory caches of products, categories, members, employees and printers. The cached Products
 * list is what SettleOfProduct.SetSoldOut and the print conversions search through Global.Setting,
 * and the order of PrinterModels decides the order in which kitchen slips are split. WithoutImage
 * and ProductsOfShopping go through Set, so views bound to them are notified; the other properties
 * raise no notice.
 */
using Selvania.Common;
using System.Collections.Generic;

namespace Selvania.Model
{
    /// <summary>
    /// 登录的店铺：账号、配置与缓存的数据
    /// </summary>
    public class Setting : PropertyChangedBase
    {
        private bool withoutImage;
        /// <summary>
        /// Only replacing the whole dictionary goes through Set; adding or updating entries inside
        /// it raises no notice.
        /// </summary>
        private Dictionary<long, decimal> productsOfShopping = new Dictionary<long, decimal>();

        /// <summary>
        /// 调用后台接口的凭证
        /// </summary>
        public string Token { get; set; }

        public UserInfo UserInfo { get; set; }

        /// <summary>
        /// 当前操作的店员
        /// </summary>
        public Salesclerk Salesclerk { get; set; }

        /// <summary>
        /// 餐饮正餐（按桌台点餐）
        /// </summary>
        public bool IsDinner { get; set; }

        /// <summary>
        /// 餐饮行业
        /// </summary>
        public bool IsCatering { get; set; }

        /// <summary>
        /// 商品不显示图片
        /// </summary>
        public bool WithoutImage
        {
            get { return withoutImage; }
            set { Set(ref withoutImage, value); }
        }

        /// <summary>
        /// 延迟加载：沽清列表只在第一次显示时刷新
        /// </summary>
        public bool SwitchOfLazyLoad { get; set; }

        /// <summary>
        /// 会员充值后打印小票
        /// </summary>
        public bool PrintOfRecharge { get; set; }

        /// <summary>
        /// Searched by OnlineId when sold-out counts change, when a held dish is turned back into
        /// an order line, and when a dish's first-level category is needed for kitchen printing. It
        /// starts empty, so lookups find nothing instead of failing.
        /// </summary>
        public List<Product> Products { get; set; } = new List<Product>();

        public List<ProductCategory> ProductCategories { get; set; } = new List<ProductCategory>();

        /// <summary>
        /// 购物车中各商品（OnlineId）的数量：点单的新菜，变化时通知
        /// </summary>
        public Dictionary<long, decimal> ProductsOfShopping
        {
            get { return productsOfShopping; }
            set { Set(ref productsOfShopping, value); }
        }

        public List<Member> Members { get; set; } = new List<Member>();

        public List<sv_memberlevel> MemberLevels { get; set; } = new List<sv_memberlevel>();

        public List<sv_membergroup> MemberGroups { get; set; } = new List<sv_membergroup>();

        public List<Employee> Employees { get; set; } = new List<Employee>();

        /// <summary>
        /// 打印机
        /// </summary>
        public List<CateringKitchenPrinterModel> PrinterModels { get; set; } = new List<CateringKitchenPrinterModel>();
    }

    /// <summary>
    /// 店员：编号、姓名为空时是店铺账号本人
    /// </summary>
    public class Salesclerk
    {
        public string SalesclerkId { get; set; }

        public string SalesclerkName { get; set; }

        /// <summary>
        /// 可以下单
        /// </summary>
        public bool CanPlaceOrder { get; set; }

        /// <summary>
        /// 可以改价
        /// </summary>
        public bool CanChangeProductPrice { get; set; }
    }
}
