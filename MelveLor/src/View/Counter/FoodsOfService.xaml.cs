/*
 * Shows one service-fee product on the counter screen. For fee type 4 it keeps the product's
 * quantity and total in step with the current table's number of people. The constructor sets
 * Product before Init, because Init reads the product's fee type. Init binds NumberOfPeople one
 * way to the table's sv_table_use_number. Each change of that value runs the change callback,
 * which recalculates the product. Dispose clears the bindings, so the control stops following the
 * table.
 */
using Selvania.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// FoodsOfService.xaml 的交互逻辑
    /// </summary>
    public partial class FoodsOfService : UserControl, IDisposable
    {
        public FoodsOfService(SettleOfProduct product)
        {
            InitializeComponent();

            Product = product;

            this.DataContext = this;

            Init();
        }

        private void Init()
        {
            switch (Product.TypeOfServiceFee)
            {
                case 4:
                    // The binding source is whatever table CounterMain.Instance holds when Init
                    // runs.
                    this.SetBinding(NumberOfPeopleProperty, new Binding("sv_table_use_number") { Source = CounterMain.Instance.Table, Mode = BindingMode.OneWay });
                    break;
            }
        }

        private void OnNumberOfPeopleChanged()
        {
            if (Product.TypeOfServiceFee == 4) 
            {
                Product.QuantityOfBuy = NumberOfPeople;
                // With a unit price of 5 and 4 people, the quantity becomes 4 and the total
                // becomes 20.
                Product.TotalOfProduct = Product.UnitPriceOfProduct * Product.QuantityOfBuy;
            }
        }

        public void Dispose()
        {
            BindingOperations.ClearAllBindings(this);
        }
        /// <summary>
        /// The button runs the dinner panel's NumberOfPeople command, reached through CounterMain's
        /// current left panel cast to CounterLeftOfDinner.
        /// </summary>
        private void Button_NumberOfPeople_Click(object sender, RoutedEventArgs e)
        {
            ((CounterMain.Instance.CounterLeft) as CounterLeftOfDinner).Controller.NumberOfPeopleCommand.Execute(null);
        }


        public SettleOfProduct Product { get; }


        public int NumberOfPeople
        {
            get { return (int)GetValue(NumberOfPeopleProperty); }
            set { SetValue(NumberOfPeopleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for NumberOfPeople.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty NumberOfPeopleProperty =
            DependencyProperty.Register("NumberOfPeople", typeof(int), typeof(FoodsOfService), new PropertyMetadata(OnNumberOfPeopleChanged));

        /// <summary>
        /// A static callback is required by PropertyMetadata, so this one passes the change on to
        /// the instance method of the control that owns it.
        /// </summary>
        private static void OnNumberOfPeopleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as FoodsOfService;
            view.OnNumberOfPeopleChanged();
        }
    }
}
