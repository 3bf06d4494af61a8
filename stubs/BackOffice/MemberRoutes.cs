// Stand-in for the shop's back-office server: the routes of Selvania.DAL.MemberService (the member
// list, adding, updating and reissuing a member's card, the member's top-up records).
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace BackOffice
{
    public sealed partial class BackOfficeServer
    {
        /// <summary>
        /// Top-up records per page: the till's page size.
        /// </summary>
        private const int SavingsPageSize = 5;

        /// <summary>
        /// Fields that only the server changes: the member's id, shop, balance and points, and the
        /// amounts of the operation itself.
        /// </summary>
        private static readonly string[] serverFields = { "OnlineId", "UserId", "Balance", "IntegralSum", "AmountOfRecharge", "AmountOfGive", "AmountOfActivity" };

        /// <summary>
        /// The posted member, refused when its card number belongs to another member.
        /// </summary>
        private JObject PostedMember(Request request)
        {
            var posted = request.Json;
            var id = (long?)posted["OnlineId"] ?? 0;
            if (this.Table("sv_member").Any(q => (string)q["CardNo"] == (string)posted["CardNo"] && (long)q["OnlineId"] != id))
            {
                throw new RefusedException("卡号已存在");
            }
            return posted;
        }

        [Route("api/Member/GetMemberList")]
        private object GetMemberList(Request request)
        {
            var search = request["search"];
            var month = request.Int("birthday") != 0 ? DateTime.Today.Month : 0;
            var rows = this.Table("sv_member").Where(q => (string.IsNullOrEmpty(search) || new[] { "CardNo", "Name", "Phone" }.Any(f => ((string)q[f] ?? "").Contains(search)))
                && (month == 0 || ((DateTime?)q["Birthday"])?.Month == month));
            return Page(rows, request.Int("pageIndex"), request.Int("pageSize"));
        }

        /// <summary>
        /// A new member; the opening top-up and its gift go to the balance (or the points) and
        /// into the top-up records.
        /// </summary>
        [Route("api/Member/AddMember")]
        private object AddMember(Request request)
        {
            var member = this.PostedMember(request);
            var recharge = (decimal)member["AmountOfRecharge"];
            var give = (decimal)member["AmountOfGive"];
            member["OnlineId"] = this.NextId("sv_member", "OnlineId");
            member["UserId"] = this.Data["account"]["UserInfo"]["user_id"];
            member["Balance"] = (decimal)member["Balance"] + recharge + give;
            if ((int)member["GivingType"] == 1) member["IntegralSum"] = (int)member["IntegralSum"] + (int)member["AmountOfActivity"];
            if (recharge > 0)
            {
                this.Table("intellitop_up").Add(new JObject { { "member_id", member["OnlineId"] }, { "user_id", member["UserId"] }, { "sv_mrr_date", DateTime.Now }, { "sv_mrr_money", recharge }, { "sv_mrr_present", give }, { "sv_mrr_payment", member["PaymentMethod"] } });
            }
            member["AmountOfRecharge"] = member["AmountOfGive"] = member["AmountOfActivity"] = 0;
            this.Table("sv_member").Add(member);
            return null;
        }

        [Route("api/Member/UpdateMember")]
        private object UpdateMember(Request request)
        {
            var posted = this.PostedMember(request);
            var member = this.Find("sv_member", "OnlineId", (long)posted["OnlineId"], "会员不存在");
            foreach (var field in posted.Properties().Where(q => !serverFields.Contains(q.Name)))
            {
                member[field.Name] = field.Value;
            }
            return null;
        }

        [Route("api/Member/Reissue")]
        private object Reissue(Request request)
        {
            var posted = this.PostedMember(request);
            this.Find("sv_member", "OnlineId", (long)posted["OnlineId"], "会员不存在")["CardNo"] = posted["CardNo"];
            return null;
        }

        [Route("api/Member/GetSavingsList")]
        private object GetSavingsList(Request request)
        {
            var rows = this.Table("intellitop_up").Where(q => (long)q["member_id"] == request.Long("memberId") && (string)q["user_id"] == request["userId"])
                .OrderByDescending(q => (DateTime)q["sv_mrr_date"]);
            return Page(rows, request.Int("pageIndex"), SavingsPageSize);
        }
    }
}
