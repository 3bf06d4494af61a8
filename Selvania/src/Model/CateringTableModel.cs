/*
 * Models for the table-service screen: tables with their area, usage state, guest count, spending
 * amount and held order; the areas; the combined area-and-table payload for the cashier; and the
 * two table operations. Only state, guest count and amount go through Set with private backing
 * fields. Every other property is a plain auto-property, so bindings see changes to those three
 * alone.
 */
using Selvania.Common;
using System.Collections.Generic;

namespace Selvania.Model
{
    /// <summary>
    /// 餐台：使用状态、人数、金额变化时通知
    /// </summary>
    public class CateringTableModel : PropertyChangedBase
    {
        /// <summary>
        /// Backing fields written only through Set in the setters below; assigning them directly
        /// would skip the notification that Set gives.
        /// </summary>
        private EnumTableUsingState usingState;
        private int useNumber;
        private decimal totalMoney;

        public int sv_table_id { get; set; }

        public string sv_table_name { get; set; }

        /// <summary>
        /// 区域
        /// </summary>
        public int sv_region_id { get; set; }

        public EnumTableUsingState sv_table_using_state
        {
            get { return usingState; }
            set { Set(ref usingState, value); }
        }

        /// <summary>
        /// 就餐人数
        /// </summary>
        public int sv_table_use_number
        {
            get { return useNumber; }
            set { Set(ref useNumber, value); }
        }

        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal total_money
        {
            get { return totalMoney; }
            set { Set(ref totalMoney, value); }
        }

        /// <summary>
        /// 餐台上的挂单
        /// </summary>
        public without_list without_list { get; set; }
    }

    /// <summary>
    /// 餐台区域
    /// </summary>
    public class CateringRegionModel
    {
        public int sv_region_id { get; set; }

        public string sv_region_name { get; set; }
    }

    /// <summary>
    /// 收银的区域与餐台
    /// </summary>
    public class CashierRegionTableInfoModel
    {
        public List<CateringRegionModel> CateringRegionList { get; set; }

        /// <summary>
        /// Tables of every area come in one list; sv_region_id on each table links it to an entry
        /// of CateringRegionList.
        /// </summary>
        public List<CateringTableModel> CateringTablePageList { get; set; }
    }

    /// <summary>
    /// 餐台的使用状态
    /// </summary>
    public enum EnumTableUsingState
    {
        /// <summary>
        /// 空闲
        /// </summary>
        Free = 0,
        /// <summary>
        /// 已开台，未点菜
        /// </summary>
        已开台 = 1,
        /// <summary>
        /// 已点菜
        /// </summary>
        已点菜 = 2,
        /// <summary>
        /// 结账中
        /// </summary>
        结账 = 3
    }

    /// <summary>
    /// 餐台操作
    /// </summary>
    public class OperateCateringTableModel
    {
        public int OperateTableId { get; set; }

        public EnumOperateCateringTable OperateType { get; set; }

        /// <summary>
        /// 换台的目标餐台
        /// </summary>
        public int ChangeOrFightCateringTableId { get; set; }
    }

    /// <summary>
    /// 餐台操作的类型
    /// </summary>
    public enum EnumOperateCateringTable
    {
        /// <summary>
        /// Values start at 1, so a default OperateType of 0 is not a named operation.
        /// </summary>
        清台 = 1,
        换台 = 2
    }
}
