/*
 * Exercises member records on the test back office: a member added with a top-up is found by name,
 * updated, given a new card number and then found by that number. Top-ups are listed by page, and
 * SMS records and purchases are listed by member. A last test posts bytes to the image upload
 * endpoint and reads them back through ImageHelper.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MelveLor.Tests.DAL
{
    public class MemberServiceTests : BackOfficeTest
    {
        [Fact]
        public void A_new_member_with_a_top_up_is_found_then_updated_and_given_a_new_card()
        {
            // A top-up of 100 with 10 given is expected to leave a balance of 110.
            var member = new Member { CardNo = "0003", Name = "赵敏", Phone = "13900000003", AmountOfRecharge = 100, AmountOfGive = 10, PaymentMethod = "现金" };
            Assert.True(MemberService.AddMember(Key, member).IsSucc);
            var found = MemberService.GetMemberList(Key, 1, 10, "赵敏", 0).Data;
            var added = found.Item2.Single();
            // The list result is a (total count, rows) pair; the listed member shows balance 110 =
            // 100 + 10, while AmountOfRecharge reads 0 on the listed row.
            Assert.Equal((1, 110m, 0m), (found.Item1, added.Balance, added.AmountOfRecharge));
            Assert.Single(MemberService.GetSavingsList(Key, added.OnlineId, added.UserId, 1).Data);

            added.Name = "赵小敏";
            // Balance is set to 0 here yet still reads 110 after the update and reissue, so these
            // calls don't change the balance held by the server.
            added.Balance = 0;
            Assert.True(MemberService.UpdateMember(Key, added).IsSucc);
            added.CardNo = "0009";
            // Reissue moves the member to card 0009, which is then used as the search text to find
            // it.
            Assert.True(MemberService.Reissue(Key, added).IsSucc);
            var changed = MemberService.GetMemberList(Key, 1, 10, "0009", 0).Data.Item2.Single();
            Assert.Equal(("赵小敏", 110m), (changed.Name, changed.Balance));

            added.CardNo = "0001";
            // Card 0001 already belongs to another member, so this reissue is refused with the
            // prefixed reason.
            Assert.Equal("补卡失败：卡号已存在", MemberService.Reissue(Key, added).Msg);
        }

        [Fact]
        public void A_members_top_ups_come_five_a_page_and_its_sms_and_purchases_are_listed()
        {
            // Member 2 has six top-ups: page 1 holds five and page 2 the remaining one.
            Assert.Equal(5, MemberService.GetSavingsList(Key, 2, "10001", 1).Data.Count);
            Assert.Single(MemberService.GetSavingsList(Key, 2, "10001", 2).Data);
            Assert.Equal(2, SmsService.GetSmsSmsListByMemberId(Key, 1, 1, 100).Data.Count);

            var sales = IntelligentService.GetIntelligentSalesList(Key, m_SearchMemberid: "1", PageIndex: 1, PageSize: 100).Data;
            Assert.Equal(2, sales.RowCount);
            // Purchases come with the higher order id first, and the second order holds two
            // product lines.
            Assert.Equal(new long[] { 5006, 5005 }, sales.OrderList.Select(q => q.order_id));
            Assert.Equal(2, sales.OrderList[1].prlist.Count);
        }

        [Fact]
        public void An_uploaded_avatar_is_served_back_by_the_image_server()
        {
            // The upload goes to Global.ImagesUrl, which is pointed at the test API for this test.
            Global.ImagesUrl = Global.ApiUrl;
            var json = new JObject { { "FileName", Guid.NewGuid() + ".png" }, { "UploadFileType", "png" }, { "UserId", "10001" }, { "ImagesBytes", new byte[] { 1, 2, 3 } } };
            var response = new HttpHelper() { BaseUrl = Global.ImagesUrl }.HttpPost<string>("api/UploadImg/UpLoadKindeditorImgStream", JsonConvert.SerializeObject(json));
            // The server answers the stored path, built from UploadImages, the user id and the
            // file name; a fresh Guid keeps the file name unique on each run.
            Assert.Equal("UploadImages/10001/" + json["FileName"], response.Data);

            var image = ImageHelper.LoadImage(Global.ImagesUrl + response.Data);
            // LoadImage saves the download to a local file, whose bytes must equal the three
            // uploaded.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(image.Data.LocalPath));
        }
    }
}
