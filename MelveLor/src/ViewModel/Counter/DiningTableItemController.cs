/*
 * View model for one dining table tile, exposing Table and an image chosen from the table's using
 * state. Update has to be called after Table is set or its state changes, because Image is not
 * derived automatically. The view sees the new image through the change notification raised by
 * Set.
 */
namespace MelveLor.ViewModel.Counter
{
    using System.Windows.Media.Imaging;
    using MelveLor.Command;
    using Selvania.Model;

    /// <summary>
    /// 餐台控件控制器
    /// </summary>
    public sealed class DiningTableItemController : ViewModelBase
    {
        private BitmapImage image;

        /// <summary>
        /// 餐台
        /// </summary>
        public CateringTableModel Table { get; set; }

        /// <summary>
        /// 餐台状态的图片
        /// </summary>
        public BitmapImage Image
        {
            get { return this.image; }
            set { this.Set(ref this.image, value, q => q.Image); }
        }

        /// <summary>
        /// 按餐台的使用状态更新图片
        /// </summary>
        public void Update()
        {
            // Opened, ordered and checkout states each get their own image, and every other state
            // shows the empty table image.
            switch (this.Table.sv_table_using_state)
            {
                case EnumTableUsingState.已开台:
                    this.Image = PublicResources.ImageOfTable;
                    break;
                case EnumTableUsingState.已点菜:
                    this.Image = PublicResources.ImageOfOrder;
                    break;
                case EnumTableUsingState.结账:
                    this.Image = PublicResources.ImageOfPreSettle;
                    break;
                default:
                    this.Image = PublicResources.ImageOfEmptyTable;
                    break;
            }
        }
    }
}
