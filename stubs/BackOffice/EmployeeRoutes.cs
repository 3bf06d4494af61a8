// Stand-in for the shop's back-office server: the route of Selvania.DAL.EmployeeService (the shop's
// employees).
using Newtonsoft.Json.Linq;

namespace BackOffice
{
    public sealed partial class BackOfficeServer
    {
        [Route("api/Employee/GetEmployeePageList")]
        private object GetEmployeePageList(Request request)
        {
            return this.Table("sv_employee").DeepClone();
        }
    }
}
