using System;

using Selvania.Model;

namespace MelveLor.View.Counter
{


    /// <summary>
    /// Left-hand counter panel. The host assigns Search and asks CanAdd before adding more items.
    /// </summary>
    public interface ICounterLeft
    {

        /// <summary>
        /// 查询
        /// </summary>
        Action<string> Search
        {
            get;
            set;
        }

        /// <summary>
        /// 是否可以继续添加
        /// </summary>
        Func<bool> CanAdd
        {
            // CanAdd is a delegate, so callers invoke it each time to get the current answer.
            get;
        }

        /// <summary>
        /// 重置状态
        /// </summary>
        void Reset();


        /// <summary>
        /// 加载外卖订单
        /// </summary>
        /// <param name="order"></param>
        void LoadOrder(SettleOfOrder order);



        /// <summary>
        /// 加载台位
        /// </summary>
        /// <param name="table"></param>
        void LoadTable(CateringTableModel table,SettleOfOrder order);
    }
}
