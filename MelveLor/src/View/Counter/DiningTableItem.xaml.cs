/*
 * Shows one dining table through a DiningTableItemController bound as its data context.
 */
using MelveLor.ViewModel.Counter;
using Selvania.Model;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Counter {
    /// <summary>
    /// DiningTableItem.xaml 的交互逻辑
    /// </summary>
    public partial class DiningTableItem : UserControl {
        public DiningTableItem(CateringTableModel table) {
            InitializeComponent();

            var controller = new DiningTableItemController() { Table = table };
            this.DataContext = controller;

            this.Loaded += (a, b) => {
                controller.Update();
            };

            // The controller refreshes on first load and on every property change of the table, so
            // the item keeps up with state changes made elsewhere.
            table.PropertyChanged += (a, b) => {
                controller.Update();
            };
        }
    }
}
