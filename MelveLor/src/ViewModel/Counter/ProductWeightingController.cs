/*
 * Drives a weighing dialog for one order line: it shows the product's name, unit price and weight,
 * keeps the total as price times weight, and mirrors price and weight on the customer-facing
 * screen. Weight comes either from manual entry or from ScalesReader callbacks, which are attached
 * and detached as the two auto-read switches change. With the second switch on, a five-second
 * countdown starts on a qualifying reading and confirms the dialog when it ends. Confirming checks
 * the entry, closes the dialog, then either removes a newly added zero-weight line from the order
 * or writes the price and weight back to the line and raises Confirmed.
 */
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using MelveLor.View.Counter;
using Selvania.Common;
using System.Threading;
using System.Windows.Threading;
using Selvania.Model.Map;
using MelveLor.View.Controls;
using MelveLor.Command;
using MelveLor.View.SecondaryScreen;
using MelveLor.View.More.Synchronize;

namespace MelveLor.ViewModel.Counter
{
    public sealed class ProductWeightingController : ViewModelBase
    {

        #region 属性

        /// <summary>
        /// 自动读秤
        /// </summary>
        bool switchOfAutoRead;

        /// <summary>
        /// 稳定后自动读秤
        /// </summary>
        bool switchOfAutoReadWhileStable;

        /// <summary>
        /// 时间
        /// </summary>
        int time;

        /// <summary>
        /// 商品名称
        /// </summary>
        string name;

        /// <summary>
        /// 当前价格
        /// </summary>
        decimal unitPrice;

        /// <summary>
        /// 重量
        /// </summary>
        decimal weight;

        /// <summary>
        /// 总价
        /// </summary>
       decimal totalPrice;
        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CloseCommand { get; private set; }
        /// <summary>
        /// 确定命令
        /// </summary>
        public ICommand ConfirmCommand { get; private set; }
        /// <summary>
        /// 切换命令
        /// </summary>
        public ICommand SwitchCommand { get; private set; }

        #endregion

        #region 成员

        /// <summary>
        /// 界面
        /// </summary>
        ProductWeighting element;

        /// <summary>
        /// 商品
        /// </summary>
       SettleOfProduct product_source;

        /// <summary>
        /// 定时
        /// </summary>
        DispatcherTimer timer;

        /// <summary>
        /// 订单中的新商品
        /// </summary>
        SettleOfProduct addedProduct;

        #endregion
        /// <summary>
        /// element is the dialog being controlled; product is the order line being edited;
        /// addedProduct is compared by reference with product to tell whether the line was just
        /// added to the order.
        /// </summary>
        public ProductWeightingController(ProductWeighting element, SettleOfProduct product, SettleOfProduct addedProduct)
        {
            this.element = element;
            this.product_source = product;
            this.addedProduct = addedProduct;

            //显示原商品名称
            Name = product.Product.Name;
            //显示商品单价
            UnitPrice = product.UnitPriceOfOriginal;
            // UnitPrice is set before Weight, so the total is only right after this line, for
            // example 12.5 times 0.8 gives 10.
            Weight = product.QuantityOfBuy;

            // Because the fields start false, setting a switch to true here runs its change
            // handler and attaches the matching scale callback; setting false leaves everything
            // detached.
            SwitchOfAutoReadWhileStable = DataHelper.GetLocalUseMuduleConfigIsEnabled("Weight", "AutoReadWhileStable", true);
            // Turning on reading after a steady value always turns on plain auto read too,
            // whatever the AutoRead setting says.
            SwitchOfAutoRead=SwitchOfAutoReadWhileStable||DataHelper.GetLocalUseMuduleConfigIsEnabled("Weight", "AutoRead", true);

            // Each one-second tick lowers Time by one; OnTick confirms when it reaches zero.
            timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += OnTick;

            //如果不是自动读秤则同步称重值到客显界面
            if (!SwitchOfAutoRead && SecondaryScreenWeight.Instance != null) SecondaryScreenWeight.Instance.ModifyWeight(Weight);
        }

        /// <summary>
        /// 初始化命令
        /// </summary>
        protected override void InitCommand()
        {
            // The three commands are created here, not in the constructor, which suggests the base
            // class calls this during construction.
            base.InitCommand();
            CloseCommand = new DelegateCommand(obj => CloseExecute());
            ConfirmCommand = new DelegateCommand(obj => ConfirmExecute());
            SwitchCommand = new DelegateCommand(obj => SwitchExecute(obj));
        }
        
        //关闭
        private void CloseExecute()
        {
            // Both scale handlers are detached so that no late reading changes Weight or restarts
            // the countdown after the dialog has gone.
            timer.Stop();

            ScalesReader.Instance.ReceivedCallback -= OnReceivedCallbackAutoRead;
            ScalesReader.Instance.ReceivedCallback -= OnReceivedCallbackAutoReadWhileStable;

            // Resets the customer screen's price and puts it back into auto-read display before
            // the dialog closes.
            SecondaryScreenWeight.Instance?.ChangePrice(0);
            SecondaryScreenWeight.Instance?.AutoRead();

            element.Close();

            
        }

        //确定
        private void ConfirmExecute()
        {

            // A failed check leaves the dialog open; when the countdown called this, OnTick still
            // stops the timer, and the next qualifying reading starts a new countdown.
            if (!Verify()) return;

            CloseExecute();

            if (Weight == 0)
            {
                // A zero weight counts as a deletion only for a line added during this session;
                // Verify lets that case through, and in every other case zero is already rejected
                // there.
                if (addedProduct == product_source)
                {
                    CounterMain.Instance.Order.Products.Remove(product_source);
                    return;
                }
            }

            // The edited values are written to the line only after the checks pass, so closing
            // with Close leaves the order line unchanged.
            product_source.UnitPriceOfOriginal = UnitPrice;
            product_source.QuantityOfBuy = Weight;
            SettleOfProductEx.CalculatePrice(product_source);

            element.Confirmed?.Invoke(product_source);
        }
        

        //打开关闭
        private void SwitchExecute(object obj)
        {
            // The command parameter names which switch to toggle; any other value does nothing.
            switch (obj as string)
            {
                case "AutoRead":
                    SwitchOfAutoReadChanging();
                    break;
                case "AutoReadWhileStable":
                    SwitchOfAutoReadWhileStableChanging();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 自动读秤开启与关闭
        /// </summary>
        private void OnSwitchOfAutoReadChange()
        {
            if (SwitchOfAutoRead)
            {
                // Detaching first makes sure the handler is attached exactly once, even if this
                // runs twice.
                ScalesReader.Instance.ReceivedCallback -= OnReceivedCallbackAutoRead;
                ScalesReader.Instance.ReceivedCallback += OnReceivedCallbackAutoRead;

                SecondaryScreenWeight.Instance?.AutoRead();
            }
            else
            {
                ScalesReader.Instance.ReceivedCallback -= OnReceivedCallbackAutoRead;

                // With auto read off, the customer screen shows the value entered by hand.
                SecondaryScreenWeight.Instance?.ModifyWeight(Weight);
            }
        }

        private void OnReceivedCallbackAutoRead(decimal weight, int status)
        {
            // Only readings with status 1 are used; any other reading is ignored and the current
            // weight stays.
            if (status == 1) Weight = weight;
        }

        /// <summary>
        /// 稳定后自动读秤开启与关闭
        /// </summary>
        private void OnSwitchOfAutoReadWhileStableChanged()
        {
            if (SwitchOfAutoReadWhileStable)
            {
                ScalesReader.Instance.ReceivedCallback -= OnReceivedCallbackAutoReadWhileStable;
                ScalesReader.Instance.ReceivedCallback += OnReceivedCallbackAutoReadWhileStable;
            }
            else
            {
                ScalesReader.Instance.ReceivedCallback -= OnReceivedCallbackAutoReadWhileStable;

                // Turning this switch off also cancels a countdown in progress and clears the
                // displayed seconds.
                if (timer.IsEnabled)
                {
                    Time = 0;
                    timer.Stop();
                }
            }
        }

        private void OnReceivedCallbackAutoReadWhileStable(decimal weight, int status)
        {
            // A reading above zero with status 1 starts a five-second countdown only if none is
            // running, so repeated readings do not restart it.
            if (weight > 0 && status == 1)
            {
                if (!timer.IsEnabled)
                {
                    Time = 5;
                    timer.Start();
                }
            }
            else
            {
                // Any other reading, such as a zero weight or another status, cancels the
                // countdown, so the weight must hold for the full five ticks.
                Time = 0;
                timer.Stop();
            }
        }

        //自动读秤开启和关闭
        private void SwitchOfAutoReadChanging()
        {
            // The new value is the opposite of the current one; the remote config update runs off
            // the UI thread and the result is applied on the dispatcher.
            ThreadHelper.CreateThread(flag =>
            {
                ResultInfo<bool> result = DataSynchronize.Instance.SyncUserModuleConfig.UpdateIsEnabled("Weight", "AutoRead", flag);

                DispatcherHelper.Invoke(() =>
                {
                    if (!result.IsSucc)
                    {
                        TextPrompt.Show(result.Msg);
                        return;
                    }

                    // On failure the message is shown and neither switch changes.
                    SwitchOfAutoRead = flag;
                    // Turning auto read off also turns the steady-reading switch off; turning it
                    // on restores that switch from local config.
                    SwitchOfAutoReadWhileStable = flag ? DataHelper.GetLocalUseMuduleConfigIsEnabled("Weight", "AutoReadWhileStable", true) : false;
                });

            }, !SwitchOfAutoRead, ThreadPriority.Normal);
        }

        //自动读秤稳定后开启和关闭
        private void SwitchOfAutoReadWhileStableChanging()
        {
            ThreadHelper.CreateThread(flag =>
            {
                ResultInfo<bool> result = DataSynchronize.Instance.SyncUserModuleConfig.UpdateIsEnabled("Weight", "AutoReadWhileStable", flag);

                DispatcherHelper.Invoke(() =>
                {
                    if (!result.IsSucc)
                    {
                        TextPrompt.Show(result.Msg);
                        return;
                    }

                    SwitchOfAutoReadWhileStable = flag;
                    // Turning this switch on forces auto read on; turning it off leaves auto read
                    // as the local AutoRead setting says.
                    SwitchOfAutoRead = flag || DataHelper.GetLocalUseMuduleConfigIsEnabled("Weight", "AutoRead", true);
                });

            }, !SwitchOfAutoReadWhileStable, ThreadPriority.Normal);

        }

        private void OnTick(object sender, EventArgs e)
        {
            // The tick that takes Time to zero confirms, so a start value of 5 confirms on the
            // fifth tick.
            Time--;
            if (Time <= 0)
            {
                ConfirmExecute();
                timer.Stop();
            }
        }

        /// <summary>
        /// 校验是否符合开打特殊权限
        /// </summary>
        /// <returns></returns>
        private bool Verify()
        {
            // Only a clerk with the price-change right may confirm a unit price different from the
            // line's stored price.
            if (product_source.UnitPriceOfOriginal != UnitPrice && !Global.Setting.Salesclerk.CanChangeProductPrice)
            {
                TextPrompt.Show("没有权限修改价格！");
                return false;
            }

            // While auto read is on, confirming needs the scale's current status to be 1.
            if (SwitchOfAutoRead && ScalesReader.Instance.Status != 1)
            {
                TextPrompt.Show("自动读秤失败！");
                return false;
            }
       

            var product = product_source.Product;
            // The floor is the minimum price divided by the line's discount, for example 8 divided
            // by 0.8 gives 10.
            decimal minimumPrice = product_source.MinimumPrice / product_source.Discount;

            if (UnitPrice < minimumPrice)
            {
                TextPrompt.Show($"当前售价不能小于￥{minimumPrice.ToString("0.##")}！");
                return false;
            }

            // Zero or negative weight is rejected, except zero on a line just added, which Verify
            // lets through so ConfirmExecute removes it.
            if (Weight <= 0)
            {
                //新加的商品重量为0时确定即删除
                if (Weight == 0 && addedProduct == product_source) return true;
                TextPrompt.Show("重量必须大于0！");
                return false;
            }

            // Only the change in quantity is checked: weight 1.5 against an added line of 1.0
            // checks 0.5; with no added line the full weight is checked.
            var result = PublicResources.CanShopping(product.OnlineId, addedProduct != null ? Weight - addedProduct.QuantityOfBuy : Weight);
            if (!result.IsSucc) { TextPrompt.Show(result.Msg); return false; }

            return true;
        }
        #region 属性
        
        /// <summary>
        /// 自动读秤
        /// </summary>
        public bool SwitchOfAutoRead
        {
            get { return switchOfAutoRead; }
            // OnSwitchOfAutoReadChange runs only when Set's result shows the value changed, so
            // assigning the same value again does not reattach the scale callback.
            set { if(Set(ref switchOfAutoRead, value, q => q.SwitchOfAutoRead))OnSwitchOfAutoReadChange(); }
        }

        /// <summary>
        /// 稳定后自动读秤
        /// </summary>
        public bool SwitchOfAutoReadWhileStable
        {
            get { return switchOfAutoReadWhileStable; }
            set { if (Set(ref switchOfAutoReadWhileStable, value, q => q.SwitchOfAutoReadWhileStable)) OnSwitchOfAutoReadWhileStableChanged(); }
        }

        /// <summary>
        /// 时间
        /// </summary>
        public int Time
        {
            get { return time; }
            set { Set(ref time, value, q => q.Time); }
        }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { Set(ref name, value, q => q.Name); }
        }

        /// <summary>
        /// 当前价格
        /// </summary>
        public decimal UnitPrice
        {
            get { return unitPrice; }
            set
            {
                // A new price updates the total and is sent to the customer screen at once.
                if (Set(ref unitPrice, value, q => q.UnitPrice))
                {
                    TotalPrice = value * Weight;
                    SecondaryScreenWeight.Instance?.ChangePrice(value);
                }
            }
        }

        /// <summary>
        /// 重量
        /// </summary>
        public decimal Weight
        {
            get { return weight; }
            set
            {
                if (Set(ref weight, value, q => q.Weight))
                {
                    TotalPrice = UnitPrice * value;
                    // While auto read is on, the weight is not sent to the customer screen, which
                    // is then in auto-read display.
                    if (!SwitchOfAutoRead)SecondaryScreenWeight.Instance?.ModifyWeight(value);
                }
            }
        }

        /// <summary>
        /// 总价
        /// </summary>
        public decimal TotalPrice
        {
            get { return totalPrice; }
            set { Set(ref totalPrice, value, q => q.TotalPrice); }
        }
        #endregion
    }
}
