/*
 * Models one line of the current order, with notifying quantity, price, amount and status
 * properties for binding. CalculatePrice derives the sale price and amount from the original
 * price, discount, minimum price and quantity. The setters do not recompute anything, so
 * CalculatePrice has to run again after any of those inputs change. SetSoldOut adjusts sold-out
 * and stock counts on the matching product in the cached Global.Setting.Products, and it expands a
 * package into its chosen dishes.
 */
using Selvania.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selvania.Model
{
    /// <summary>
    /// 订单中的菜品（一行）：数量、价格、状态变化时通知
    /// </summary>
    public class SettleOfProduct : PropertyChangedBase
    {
        private decimal quantityOfBuy;
        private decimal unitPriceOfProduct;
        /// <summary>
        /// Written only through the TotalOfProduct setter, normally by CalculatePrice; it is not
        /// recomputed when the price or quantity change.
        /// </summary>
        private decimal totalOfProduct;
        private int statusOfCallUp;
        private int statusOfReturn;
        private bool isSelected;

        public Product Product { get; set; }

        /// <summary>
        /// 数量（称重商品为重量）
        /// </summary>
        public decimal QuantityOfBuy
        {
            get { return quantityOfBuy; }
            set { Set(ref quantityOfBuy, value); }
        }

        /// <summary>
        /// 原价（折扣前的单价）
        /// </summary>
        public decimal UnitPriceOfOriginal { get; set; }

        /// <summary>
        /// 折扣，1 为不打折
        /// </summary>
        public decimal Discount { get; set; } = 1;

        /// <summary>
        /// 最低售价
        /// </summary>
        public decimal MinimumPrice { get; set; }

        /// <summary>
        /// 售价（折扣后的单价）
        /// </summary>
        public decimal UnitPriceOfProduct
        {
            get { return unitPriceOfProduct; }
            set { Set(ref unitPriceOfProduct, value); }
        }

        /// <summary>
        /// 金额：售价 × 数量
        /// </summary>
        public decimal TotalOfProduct
        {
            get { return totalOfProduct; }
            set
            {
                // TotalOfSales is read from this field, so its notice is raised only when Set
                // reports that the total changed.
                if (Set(ref totalOfProduct, value))
                    OnPropertyChanged(nameof(TotalOfSales));
            }
        }

        /// <summary>
        /// 应收金额：赠送的为 0
        /// </summary>
        public decimal TotalOfSales
        {
            // Setting IsGift raises no notice, so bound views see the new TotalOfSales only after
            // TotalOfProduct changes.
            get { return IsGift ? 0 : TotalOfProduct; }
        }

        /// <summary>
        /// 未下单的新菜
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// 赠送
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 已划菜
        /// </summary>
        public bool IsCross { get; set; }

        /// <summary>
        /// 扫码添加
        /// </summary>
        public bool IsByBarCode { get; set; }

        /// <summary>
        /// 叫起状态，0：无；1：等叫；2：已叫起
        /// </summary>
        public int StatusOfCallUp
        {
            get { return statusOfCallUp; }
            set { Set(ref statusOfCallUp, value); }
        }

        /// <summary>
        /// 退菜状态，2：已退
        /// </summary>
        public int StatusOfReturn
        {
            get { return statusOfReturn; }
            set { Set(ref statusOfReturn, value); }
        }

        /// <summary>
        /// 服务费类型，4：按人数
        /// </summary>
        public int TypeOfServiceFee { get; set; }

        /// <summary>
        /// 挂单中该菜品的编号
        /// </summary>
        public long WithoutListProductId { get; set; }

        public DateTime OrderTime { get; set; }

        public string SerialNo { get; set; }

        /// <summary>
        /// 套餐选中的菜品
        /// </summary>
        public List<SettleOfProduct> PackageProducts { get; set; } = new List<SettleOfProduct>();

        /// <summary>
        /// 套餐的分组
        /// </summary>
        public List<PackageProductGroup> PackageProductGroups { get; set; } = new List<PackageProductGroup>();

        /// <summary>
        /// 套餐分组中的必选菜品
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// 套餐分组中已选
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { Set(ref isSelected, value); }
        }

        /// <summary>
        /// 更新缓存中商品的沽清剩余数量（withStock 时也更新库存）：退菜时加回，新菜下单后减去；套餐按其中的菜品计
        /// </summary>
        public void SetSoldOut(bool isReturn, bool withStock)
        {
            // Only two cases act: a return, or a new line being placed. A line that was already
            // placed is left alone unless it is returned.
            if (!isReturn && !this.IsNew)
                return;
            // A package is expanded to its chosen dishes, each multiplied by the package count.
            // For example, 2 packages with 1 soup each count as 2 soups, and the package product
            // itself is not counted.
            var lines = this.PackageProducts.Count > 0
                ? this.PackageProducts.Select(q => new { q.Product, Quantity = q.QuantityOfBuy * this.QuantityOfBuy })
                : new[] { new { this.Product, Quantity = this.QuantityOfBuy } };
            foreach (var line in lines)
            {
                // Dishes not found in the cached products are skipped.
                var product = Global.Setting.Products.FirstOrDefault(q => q.OnlineId == line.Product.OnlineId);
                if (product == null)
                    continue;
                // Returns add back and orders take away. For example, ordering 3 of a sold-out
                // dish with 10 left leaves 7.
                var quantity = isReturn ? line.Quantity : -line.Quantity;
                // The sold-out count changes only for products marked sold out. Stock changes
                // whenever withStock is true, whatever that mark says.
                if (product.IsSoldOut)
                    product.QuantityOfSoldOut += quantity;
                if (withStock)
                    product.QuantityOfStock += quantity;
            }
        }
    }

    /// <summary>
    /// 套餐的分组：Type 为 0 时固定，否则从中选 SelectedCount 个
    /// </summary>
    public class PackageProductGroup
    {
        public int Type { get; set; }

        public int SelectedCount { get; set; }

        public List<SettleOfProduct> PackageProducts { get; set; } = new List<SettleOfProduct>();
    }

    /// <summary>
    /// 菜品计价
    /// </summary>
    public static class SettleOfProductEx
    {
        /// <summary>
        /// 售价 = 原价 × 折扣，折扣后不低于最低售价（原价更低时为原价）；金额 = 售价 × 数量；均保留两位小数
        /// </summary>
        public static void CalculatePrice(this SettleOfProduct product)
        {
            // The discounted price is floored at the minimum price, but that floor is capped at
            // the original price, so a minimum above the original cannot raise the price. For
            // example, original 20, discount 0.5 and minimum 12 give max(10, 12) = 12; with
            // minimum 25 they give max(10, 20) = 20. Math.Round on decimals rounds half to even by
            // default, so 2.345 becomes 2.34.
            product.UnitPriceOfProduct = Math.Round(Math.Max(product.UnitPriceOfOriginal * product.Discount, Math.Min(product.MinimumPrice, product.UnitPriceOfOriginal)), 2);
            // The amount uses the price already rounded: 12.33 × 1.5 = 18.495, which rounds to
            // 18.50.
            product.TotalOfProduct = Math.Round(product.UnitPriceOfProduct * product.QuantityOfBuy, 2);
        }
    }
}
