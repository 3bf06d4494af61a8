/*
 * Left-hand counter panel for dinner orders. It creates a CounterLeftOfDinnerController, makes it
 * the data context and forwards table loading, reset and search to it. CanAdd lets food be added
 * to a free table, and otherwise only when the loaded order is marked IsAddNew.
 */
using Selvania.Model;
using MelveLor.ViewModel.Counter;
using System;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// CounterLeftOfDinner.xaml 的交互逻辑
    /// </summary>
    public partial class CounterLeftOfDinner : ICounterLeft
    {
        public CounterLeftOfDinner()
        {
            InitializeComponent();

            // The same controller instance serves both as the XAML binding source and as the
            // Controller property.
            this.DataContext = Controller = new CounterLeftOfDinnerController();
            CanAdd = new Func<bool>(CheckCanAddFood);

        }

        public void LoadOrder(SettleOfOrder order)
        {
        }
        public void LoadTable(CateringTableModel table, SettleOfOrder order)
        {
            Controller.LoadTable(table, order);
        }
        public void Reset()
        {
            Controller.Reset();
        }


        private bool CheckCanAddFood()
        {
            if (Controller.Table.sv_table_using_state == EnumTableUsingState.Free)
                return true;
            else
                return Controller.Order.IsAddNew;
        }

        public CounterLeftOfDinnerController Controller { get; }


        /// <summary>
        /// Reading or writing Search goes straight to the controller's delegate.
        /// </summary>
        public Action<string> Search
        {
            get { return Controller.Search; }
            set { Controller.Search = value; }
        }
        public Func<bool> CanAdd { get; }
    }
}
