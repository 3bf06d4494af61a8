using Selvania.DAL;
using Selvania.Model;
using System.Linq;
using Xunit;

namespace MelveLor.Tests.DAL
{
    public class CateringServiceTests : BackOfficeTest
    {
        [Fact]
        public void The_tables_come_by_region_with_their_state_spending_and_held_order()
        {
            var info = CateringService.GetCashierRegionTableInfo(Key).Data;
            Assert.Equal(new[] { "大厅", "包间" }, info.CateringRegionList.Select(q => q.sv_region_name));
            var table = info.CateringTablePageList.Single(q => q.sv_table_id == 1);
            // The seed data gives table 1 a held order totalling 76 with two dishes, so it shows
            // as ordered.
            Assert.Equal((EnumTableUsingState.已点菜, 76m, 2), (table.sv_table_using_state, table.total_money, table.without_list.prlist.Count));
            Assert.Null(info.CateringTablePageList.Single(q => q.sv_table_id == 2).without_list);
        }

        [Fact]
        public void Changing_merging_and_clearing_tables_move_or_remove_the_held_orders()
        {
            Assert.True(Operate(1, EnumOperateCateringTable.换台, 2).IsSucc);
            Assert.Equal(101, OrderService.GetGuandanmModelByTableId(Key, 2, 0).Data.sv_without_list_id);
            Assert.Equal(new[] { EnumTableUsingState.Free, EnumTableUsingState.已点菜 }, new[] { State(1), State(2) });
            // Table 2 now holds order 101, so moving table 3 onto it is refused.
            Assert.Equal("换台失败：目标餐台正在使用", Operate(3, EnumOperateCateringTable.换台, 2).Msg);

            Assert.True(CateringService.AndCateringTable(Key, 102, 2).IsSucc);
            var merged = OrderService.GetGuandanmModelByTableId(Key, 2, 0).Data;
            // Merging held order 102 into table 2 keeps order 101's id. Its total grows to 106 and
            // it ends up with four dishes, so order 102 brought 30 and two dishes, and table 3 is
            // freed.
            Assert.Equal((101L, 106m, 4), (merged.sv_without_list_id, merged.sv_order_total_money, merged.prlist.Count));
            Assert.Equal(EnumTableUsingState.Free, State(3));

            Assert.True(Operate(2, EnumOperateCateringTable.清台, 0).IsSucc);
            Assert.Empty(OrderService.GetWithoutListByTableId(Key, 2).Data);
            Assert.Equal(EnumTableUsingState.Free, State(2));
        }

        private static ResultInfo<bool> Operate(int tableId, EnumOperateCateringTable type, int targetId)
        {
            // For clearing a table, the target id is 0.
            return CateringService.OperateCateringTableByOperateType(Key, new OperateCateringTableModel { OperateTableId = tableId, OperateType = type, ChangeOrFightCateringTableId = targetId });
        }

        private static EnumTableUsingState State(int tableId)
        {
            // Each state is read from a fresh region listing, so it reflects the latest changes.
            return CateringService.GetCashierRegionTableInfo(Key).Data.CateringTablePageList.Single(q => q.sv_table_id == tableId).sv_table_using_state;
        }
    }
}
