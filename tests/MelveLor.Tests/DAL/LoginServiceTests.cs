/*
 * Checks sign-in against the test back office. A successful login's data is stored in
 * Global.Setting and then read through DataHelper. A config switch turned off with
 * UpdateUserConfigIsEnable reads as off at once, and still reads as off after signing in again.
 */
using Selvania.Common;
using Selvania.DAL;
using Xunit;

namespace MelveLor.Tests.DAL
{
    public class LoginServiceTests : BackOfficeTest
    {
        [Fact]
        public void Signing_in_gives_the_shop_and_a_switch_changed_since_shows_at_the_next_sign_in()
        {
            var login = LoginService.Login("demo", "123456");
            Assert.True(login.IsSucc, login.Msg);
            // The config checks below go through DataHelper with no setting argument, so the login
            // data is stored in Global.Setting before them.
            Global.Setting = login.Data;
            Assert.Equal(Key, Global.Setting.Token);
            Assert.Equal("10001", Global.Setting.UserInfo.user_id);
            Assert.True(Global.Setting.IsDinner && Global.Setting.Salesclerk.CanPlaceOrder);
            Assert.Equal(2, Global.Setting.MemberGroups.Count);
            Assert.Equal(2, DataHelper.GetUserConfigDetails("Preferential", "TopUpGiving").Count);
            Assert.True(DataHelper.GetUserConfigIsEnable("PrintMasterSwitchInTheKitchen", "PrintMasterSwitchInTheKitchen"));

            Assert.True(LoginService.UpdateUserConfigIsEnable(Key, "PrintMasterSwitchInTheKitchen", "PrintMasterSwitchInTheKitchen", false).IsSucc);
            // The switch already reads false straight after the update, before any new sign-in;
            // signing in again then shows the server kept the change.
            Assert.False(DataHelper.GetUserConfigIsEnable("PrintMasterSwitchInTheKitchen", "PrintMasterSwitchInTheKitchen"));
            Global.Setting = LoginService.Login("demo", "123456").Data;
            Assert.False(DataHelper.GetUserConfigIsEnable("PrintMasterSwitchInTheKitchen", "PrintMasterSwitchInTheKitchen"));

            // An unknown config key is refused with the operation's prefix, a colon and the
            // server's reason.
            Assert.Equal("修改配置失败：配置不存在", LoginService.UpdateUserConfigIsEnable(Key, "PrintMasterSwitchInTheKitchen", "Other", true).Msg);
        }

        [Fact]
        public void A_wrong_password_is_refused_with_the_servers_message()
        {
            var login = LoginService.Login("demo", "654321");
            Assert.False(login.IsSucc);
            Assert.Equal("登录失败：账号或密码错误", login.Msg);
        }
    }
}
