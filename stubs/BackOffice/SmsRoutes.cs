// Stand-in for the shop's back-office server: the route of Selvania.DAL.SmsService (a member's SMS
// records).
using System;
using System.Linq;

namespace BackOffice
{
    public sealed partial class BackOfficeServer
    {
        [Route("api/Sms/GetSmsListByMemberId")]
        private object GetSmsListByMemberId(Request request)
        {
            var rows = this.Table("sms_smslist").Where(q => (long)q["member_id"] == request.Long("memberId")).OrderByDescending(q => (DateTime)q["sms_date"]);
            return Page(rows, request.Int("pageIndex"), request.Int("pageSize"));
        }
    }
}
