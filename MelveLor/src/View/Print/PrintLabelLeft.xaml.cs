/*
 * Keeps the left-hand list of products queued for label printing, held in the controller that also
 * serves as the data context. Rows are merged by product OnlineId. The host wires up the Search
 * and Print callbacks, as PrintLabel does.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Selvania.Model;
using MelveLor.View.SoldOut;
using MelveLor.View.Login;
using MelveLor.View.Controls;
using MelveLor.ViewModel.Print;

namespace MelveLor.View.Print
{
    /// <summary>
    /// 打印标签左侧
    /// </summary>
    public partial class PrintLabelLeft : UserControl
    {
        private PrintLabelLeftContrller contrller;
        public PrintLabelLeft()
        {
            InitializeComponent();
            DataContext = contrller = new PrintLabelLeftContrller(this);
        }

        /// <summary>
        /// 添加商品
        /// </summary>
        public void AddProduct(Product product, int copies = 1)
        {
            var keyIndex = -1;
            // A linear scan looks for a row with the same OnlineId. Adding a product with 1 copy
            // and then again with 2 leaves one row with 3 copies.
            for (int i = 0; i < contrller.Products.Count; i++)
            {
                if (contrller.Products[i].Product.OnlineId == product.OnlineId)
                {
                    keyIndex = i;
                    break;
                }
            }

            if (keyIndex == -1)
            {
                contrller.Products.Add(new PrintLabelInfo { Product = product, Copies = copies });
            }
            else
                contrller.Products[keyIndex].Copies += copies;
        }

        /// <summary>
        /// Called with the search text and assigned by the host.
        /// </summary>
        public Action<string> Search { get; set; }


        /// <summary>
        /// Called with each queued product paired with its copy count.
        /// </summary>
        public Action<List<KeyValuePair<Selvania.Model.Product,int>>> Print { get; set; }

    }
}
