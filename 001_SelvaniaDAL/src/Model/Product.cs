using Newtonsoft.Json;
using System;

namespace Selvania.Model
{
    /// <summary>
    /// 商品：界面显示的成员变化时通知
    /// </summary>
    public class Product : EntityBase
    {
        private string name;
        private string images;
        private int productType;
        private int pricingMethod;
        private bool isObvevik;
        private decimal quantityOfObvevik;
        private decimal quantityOfStock;

        public string Name
        {
            get { return name; }
            set { Set(ref name, value); }
        }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string ProductNo { get; set; }

        public string BarCode { get; set; }

        public long CategoryIdOfFirst { get; set; }

        public long CategoryIdOfSecond { get; set; }

        /// <summary>
        /// 分类类型，0：菜品
        /// </summary>
        public int CategoryType { get; set; }

        /// <summary>
        /// 图片（JSON 数组，code 为图片的相对路径）
        /// </summary>
        public string Images
        {
            get { return images; }
            set { Set(ref images, value); }
        }

        /// <summary>
        /// 商品类型，2：套餐
        /// </summary>
        public int ProductType
        {
            get { return productType; }
            set { Set(ref productType, value); }
        }

        /// <summary>
        /// 计价方式，见 Selvania.Model.PricingMethod
        /// </summary>
        public int PricingMethod
        {
            get { return pricingMethod; }
            set { Set(ref pricingMethod, value); }
        }

        /// <summary>
        /// 是否沽清
        /// </summary>
        public bool IsObvevik
        {
            get { return isObvevik; }
            set { Set(ref isObvevik, value); }
        }

        /// <summary>
        /// 沽清剩余数量
        /// </summary>
        public decimal QuantityOfObvevik
        {
            get { return quantityOfObvevik; }
            set { Set(ref quantityOfObvevik, value); }
        }

        /// <summary>
        /// 沽清数量
        /// </summary>
        public decimal TotalQuantityOfObvevik { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal QuantityOfStock
        {
            get { return quantityOfStock; }
            set { Set(ref quantityOfStock, value); }
        }

        /// <summary>
        /// 把各项数据复制到 target（缓存中的同一商品）
        /// </summary>
        public void CopyTo(Product target)
        {
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(this), target);
        }
    }

    /// <summary>
    /// 计价方式
    /// </summary>
    public static class PricingMethod
    {
        /// <summary>
        /// 称重
        /// </summary>
        public const int ByWeight = 1;
    }

    /// <summary>
    /// 商品分类：ParentId 为 0 的是一级分类
    /// </summary>
    public class ProductCategory : EntityBase
    {
        public string Name { get; set; }

        public long ParentId { get; set; }

        public int Sort { get; set; }

        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// 商品的沽清设置
    /// </summary>
    public class sv_product_extend
    {
        public long product_id { get; set; }

        /// <summary>
        /// 是否沽清
        /// </summary>
        public bool sv_is_select { get; set; }

        public DateTime? sv_select_date { get; set; }

        /// <summary>
        /// 沽清数量
        /// </summary>
        public decimal sv_select_count { get; set; }

        /// <summary>
        /// 沽清剩余数量
        /// </summary>
        public decimal sv_select_remaining { get; set; }
    }
}
