/*
 * Defines the product catalogue model: Product, its package groups and items, categories, and the
 * sold-out setting sent to the backend. ToSettleOfProduct turns a Product into an order line. It
 * first makes sure every package component is in Global.Setting.Products, fetching missing ones
 * page by page from ProductService, and then builds a priced line for each component. CopyTo
 * refreshes a cached Product from a newer copy, and ToSvProduct pulls out the sold-out fields.
 */
using Newtonsoft.Json;
using Selvania.Common;
using Selvania.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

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
        private bool isSoldOut;
        private decimal quantityOfSoldOut;
        private decimal quantityOfStock;

        /// <summary>
        /// Only Name, Images, ProductType, PricingMethod, IsSoldOut, QuantityOfSoldOut and
        /// QuantityOfStock go through Set; the other properties are plain auto-properties.
        /// </summary>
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
        public bool IsSoldOut
        {
            get { return isSoldOut; }
            set { Set(ref isSoldOut, value); }
        }

        /// <summary>
        /// 沽清剩余数量
        /// </summary>
        public decimal QuantityOfSoldOut
        {
            get { return quantityOfSoldOut; }
            set { Set(ref quantityOfSoldOut, value); }
        }

        /// <summary>
        /// 沽清数量
        /// </summary>
        public decimal TotalQuantityOfSoldOut { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal QuantityOfStock
        {
            get { return quantityOfStock; }
            set { Set(ref quantityOfStock, value); }
        }

        /// <summary>
        /// 售价
        /// </summary>
        public decimal UnitPrice { get; set; }

        /// <summary>
        /// 最低售价（折扣后不低于此价）
        /// </summary>
        public decimal MinimumPrice { get; set; }

        /// <summary>
        /// 会员价
        /// </summary>
        public decimal UnitPriceOfMember { get; set; }

        /// <summary>
        /// 套餐的分组
        /// </summary>
        public List<PackageGroup> PackageGroups { get; set; }

        /// <summary>
        /// 把各项数据复制到 target（缓存中的同一商品）
        /// </summary>
        public void CopyTo(Product target)
        {
            // Round-trips through JSON, so every serialised public property is written through the
            // target's setters. Replace makes Json.NET build new lists such as PackageGroups
            // instead of adding to the target's existing ones, which would repeat groups on each
            // refresh.
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(this), target, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        }

        /// <summary>
        /// 点单的菜品：按售价、折扣计价；套餐的各分组中的商品取自缓存，未缓存的先从后台获取并缓存（获取失败的略过）
        /// </summary>
        public SettleOfProduct ToSettleOfProduct(decimal quantity, decimal discount)
        {
            var product = new SettleOfProduct { Product = this, QuantityOfBuy = quantity, Discount = discount, UnitPriceOfOriginal = this.UnitPrice, MinimumPrice = this.MinimumPrice };
            // Only type 2 with groups loaded gets components. Any other product skips both the
            // fetch loop and the group loop, so no backend call is made.
            var groups = this.ProductType == 2 && this.PackageGroups != null ? this.PackageGroups : new List<PackageGroup>();
            // Collects the distinct component ids not yet in the cache, so a product used in two
            // groups is looked up only once.
            var missing = groups.SelectMany(q => q.Items).Select(q => q.ProductId).Where(id => Global.Setting.Products.All(q => q.OnlineId != id)).Distinct().ToList();
            // Reads pages of 1000 until all missing ids are found, a call fails, or the last page
            // is reached.
            for (int pageIndex = 1; missing.Count > 0; pageIndex++)
            {
                var page = ProductService.GetProductList(Global.Setting.Token, pageIndex, 1000);
                if (!page.IsSucc)
                    break;
                var found = page.Data.Item2.Where(q => missing.Contains(q.OnlineId)).ToList();
                // Found products are added to the shared cache, so the lookup below and later
                // calls can find them.
                Global.Setting.Products.AddRange(found);
                missing.RemoveAll(id => found.Any(q => q.OnlineId == id));
                // Item1 is the total product count. With 2500 products, pages 1 and 2 continue
                // (1000 and 2000 are below 2500), and page 3 ends the loop (3000 ≥ 2500).
                if (pageIndex * 1000 >= page.Data.Item1)
                    break;
            }
            foreach (var group in groups)
            {
                // A group is added even if none of its items are found, which leaves it with no
                // products.
                var productGroup = new PackageProductGroup { Type = group.Type, SelectedCount = group.SelectedCount };
                foreach (var item in group.Items)
                {
                    var cached = Global.Setting.Products.FirstOrDefault(q => q.OnlineId == item.ProductId);
                    // Components still missing after the fetch, for example because a page request
                    // failed, are left out without notice.
                    if (cached == null)
                        continue;
                    // Components are priced at their package quantity with discount 1, which means
                    // no discount. A component that is itself a package goes through this whole
                    // process again.
                    var packageProduct = cached.ToSettleOfProduct(item.Quantity, 1);
                    packageProduct.IsRequired = item.IsRequired;
                    productGroup.PackageProducts.Add(packageProduct);
                }
                product.PackageProductGroups.Add(productGroup);
            }
            // Runs last, once quantity, discount and all groups are set.
            product.CalculatePrice();
            return product;
        }

        /// <summary>
        /// 沽清设置
        /// </summary>
        public sv_product_extend ToSvProduct()
        {
            // sv_select_date is left null.
            return new sv_product_extend { product_id = this.OnlineId, sv_is_select = this.IsSoldOut, sv_select_count = this.TotalQuantityOfSoldOut, sv_select_remaining = this.QuantityOfSoldOut };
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
    /// 套餐的分组
    /// </summary>
    public class PackageGroup
    {
        /// <summary>
        /// 0：固定；1：从中选 SelectedCount 个
        /// </summary>
        public int Type { get; set; }

        public int SelectedCount { get; set; }

        /// <summary>
        /// Starts empty, so SelectMany over Items works for groups that list none. PackageGroups
        /// itself is not initialised and may be null, which ToSettleOfProduct checks.
        /// </summary>
        public List<PackageItem> Items { get; set; } = new List<PackageItem>();
    }

    /// <summary>
    /// 套餐分组中的商品
    /// </summary>
    public class PackageItem
    {
        public long ProductId { get; set; }

        public decimal Quantity { get; set; }

        /// <summary>
        /// 必选
        /// </summary>
        public bool IsRequired { get; set; }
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
