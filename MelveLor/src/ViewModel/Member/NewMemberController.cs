/*
 * Drives the member form in three modes: 0 creates a member, 1 edits one and 2 reissues a card.
 * Init picks the title and either starts a fresh Member or fills the pickers from the supplied
 * one. Setters for level, group and referrer write their ids and names straight into Member. A
 * level or amount change also recomputes the top-up bonus from the shop's promotion settings.
 * ConfirmCommand validates and copies the password and operator in; Bengin then runs card writing,
 * avatar upload and the service call on a worker thread and reports back on the UI thread.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelveLor.ViewModel.Member
{
    /// <summary>
    /// 新增会员
    /// </summary>
    public sealed class NewMemberController : MelveLor.Command.ViewModelBase
    {
        Selvania.Model.Member referrer;
        sv_memberlevel memberLevel;
        sv_membergroup memberGroup;
        decimal? amount;
        decimal? amountOfGive;
        List<string> paymethods;
        BitmapImage image;
        Employee employee;
        string tips;
        int mode;
        string title;
        MelveLor.View.Member.NewMember element;
        /// <summary>
        /// 密码框
        /// </summary>
        PasswordBox passwordBox;
        /// <summary>
        /// 图片文件完整路径
        /// </summary>
        string filePathOfImage;
        /// <summary>
        /// Points granted by the top-up promotion. It is null when no promotion applies or when the
        /// bonus is paid as cash. After a successful save it is added to IntegralSum, and it is
        /// printed on the receipt.
        /// </summary>
        int? integral;
        /// <summary>
        /// 初始化 ViewModel
        /// </summary>
        /// <param name="element">元素</param>
        /// <param name="mode">执行模式（0新增,1修改,2补卡）</param>
        /// <param name="member">会员（修改或补卡时必须提供）</param>
        public NewMemberController(MelveLor.View.Member.NewMember element, int mode = 0, Selvania.Model.Member member = null)
        {
            this.element = element;
            this.Mode = mode;
            // Member holds the result of Copy. After a successful save in modes 1 and 2, the
            // edited Member is written into the cached member with CopyTo. In mode 0, Init
            // replaces it with a new Member.
            this.Member = member.Copy();
            // Init must run after Mode and Member are set. It reads both, and the level and group
            // setters it triggers write into Member.
            this.Init();
        }
        #region 属性
        /// <summary>
        /// 会员
        /// </summary>
        public Selvania.Model.Member Member { get; set; }
        /// <summary>
        /// 推荐人
        /// </summary>
        public Selvania.Model.Member Referrer
        {
            get { return referrer; }
            set
            {
                // A change pushes the referrer's id and name into Member; setting null removes
                // them.
                if (this.Set(ref referrer, value, q => q.Referrer))
                    OnReferrerChanged();
            }
        }
        /// <summary>
        /// 会员等级
        /// </summary>
        public sv_memberlevel MemberLevel
        {
            get { return memberLevel; }
            set
            {
                // The level decides which promotion detail applies, so a new level reruns the
                // bonus calculation just like an amount change.
                if (this.Set(ref memberLevel, value, q => q.MemberLevel))
                    OnAmountChanged();
            }
        }
        /// <summary>
        /// 会员卡类型
        /// </summary>
        public sv_membergroup MemberGroup
        {
            get { return memberGroup; }
            set
            {
                if (this.Set(ref memberGroup, value, q => q.MemberGroup))
                    OnMemberGroupChanged();
            }
        }
        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal? Amount
        {
            get { return amount; }
            set
            {
                if (this.Set(ref amount, value, q => q.Amount))
                    OnAmountChanged();
            }
        }
        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal? AmountOfGive
        {
            get { return amountOfGive; }
            set { this.Set(ref amountOfGive, value, q => q.AmountOfGive); }
        }
        /// <summary>
        /// 支付方式列表
        /// </summary>
        public List<string> Paymethods
        {
            get { return paymethods; }
            set { this.Set(ref paymethods, value, q => q.Paymethods); }
        }
        /// <summary>
        /// 图片
        /// </summary>
        public BitmapImage Image
        {
            get { return image; }
            set { this.Set(ref image, value, q => q.Image); }
        }
        /// <summary>
        /// 操作员
        /// </summary>
        public Employee Employee
        {
            get { return employee; }
            set { this.Set(ref employee, value, q => q.Employee); }
        }
        /// <summary>
        /// 提示
        /// </summary>
        public string Tips
        {
            get { return tips; }
            set { this.Set(ref tips, value, q => q.Tips); }
        }
        /// <summary>
        /// 执行模式（0新增,1修改,2补卡）
        /// </summary>
        public int Mode
        {
            get { return mode; }
            set { this.Set(ref mode, value, q => q.Mode); }
        }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return title; }
            set { this.Set(ref title, value, q => q.Title); }
        }
        #endregion
        #region 命令
        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CloseCommand { get; private set; }
        /// <summary>
        /// 确定命令
        /// </summary>
        public ICommand ConfirmCommand { get; private set; }
        /// <summary>
        /// 添加图片命令
        /// </summary>
        public ICommand ImageCommand { get; private set; }
        /// <summary>
        /// 操作员选择命令
        /// </summary>
        public ICommand EmployeeCommand { get; private set; }
        /// <summary>
        /// 推荐人选择命令
        /// </summary>
        public ICommand ReferrerCommand { get; private set; }
        /// <summary>
        /// 清除命令
        /// </summary>
        public ICommand ClearCommand { get; private set; }

        protected override void InitCommand()
        {
            base.InitCommand();
            CloseCommand = new MelveLor.Command.DelegateCommand(obj => CloseExecute());
            ConfirmCommand = new MelveLor.Command.DelegateCommand(obj => ConfirmExecute());
            ImageCommand = new MelveLor.Command.DelegateCommand(obj => ImageExecute());
            EmployeeCommand = new MelveLor.Command.DelegateCommand(obj => EmployeeExecute());
            ReferrerCommand = new MelveLor.Command.DelegateCommand(obj => ReferrerExecute());
            ClearCommand = new MelveLor.Command.DelegateCommand(obj => ClearExecute(obj));
        }
        #endregion
        #region 事件处理
        protected override void LoadedExecute(object obj)
        {
            base.LoadedExecute(obj);
            this.passwordBox = LogicalTreeHelper.FindLogicalNode(element, "Part_PasswordBox") as PasswordBox;
            // PasswordBox.Password is not a dependency property and cannot be bound. The box is
            // therefore found by name in the view and filled by hand, and ConfirmExecute reads it
            // back the same way.
            this.passwordBox.Password = this.Member.Password;
        }
        /// <summary>
        /// 关闭
        /// </summary>
        private void CloseExecute()
        {
            this.element.Close();
        }
        /// <summary>
        /// 确定
        /// </summary>
        private void ConfirmExecute()
        {
            if (!this.Verify())
                return;
            this.Member.Password = passwordBox.Password;
            // The chosen operator's OnlineId wins. Without one, the current salesclerk's id is
            // used, falling back to the logged-in user's id.
            this.Member.EmployeeId = this.Employee != null ? (int)this.Employee.OnlineId : (Global.Setting.Salesclerk.SalesclerkId ?? Global.Setting.UserInfo.user_id).ToObject<int>();
            this.Member.Status = 0;
            // Recharge, gift, shop and creator details are set only for a new member; edits and
            // reissues keep the values already on Member.
            if (Mode == 0)
            {
                this.Member.AmountOfRecharge = this.Amount.HasValue ? this.Amount.Value : 0;
                this.Member.AmountOfGive = this.AmountOfGive.HasValue ? this.AmountOfGive.Value : 0;
                this.Member.UserId = Global.Setting.UserInfo.user_id;
                this.Member.ShopName = Global.Setting.UserInfo.sv_us_name;
                this.Member.Creator = Global.Setting.Salesclerk.SalesclerkId ?? Global.Setting.UserInfo.user_id;
                this.Member.CreatedDate = DateTime.Now;
            }
            this.Bengin();
        }
        /// <summary>
        /// 会员图片
        /// </summary>
        private void ImageExecute()
        {
            this.AddImage();
        }
        /// <summary>
        /// 操作员选择
        /// </summary>
        private void EmployeeExecute()
        {
            new MelveLor.View.Member.EmployeePicker()
            {
                Picked = (employee) => { this.Employee = employee; }
            }.Show();
        }
        private void ClearExecute(object obj)
        {
            string key = obj as string;
            // The command parameter names the field to clear. Any other key shows a developer
            // message and changes nothing.
            switch (key)
            {
                case "employee":
                    this.Employee = null;
                    break;
                case "referrer":
                    // Going through the property runs OnReferrerChanged, which also clears the
                    // referrer id and name on Member.
                    this.Referrer = null;
                    break;
                default:
                    MelveLor.View.Controls.TextPrompt.Show("@开发者：不存在key：" + key, 1000);
                    break;
            }
        }
        private void ReferrerExecute()
        {
            new MelveLor.View.Member.MemberPicker()
            {
                Picked = (member) => { this.Referrer = member; }
            }.Show();
        }
        #endregion
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            this.Paymethods = new List<string>() { "现金", "银行卡", "微信", "支付宝" };
            switch (Mode)
            {
                case 0:
                    this.Title = "新增会员";
                    break;
                case 1:
                    this.Title = "修改会员资料";
                    break;
                case 2:
                    this.Title = "会员补卡";
                    break;
            }
            // A new member starts with today's date as birthday, an expiry ten years on and cash
            // as payment method. Any Member passed to the constructor is replaced.
            if (Mode == 0)
            {
                var now = DateTime.Now;
                this.Member = new Selvania.Model.Member()
                {
                    Birthday = now.Date,
                    ExpiredDate = now.AddYears(10),
                    PaymentMethod = "现金"
                };
            }
            else
            {
                // The avatar is fetched on a pool thread so the form opens without waiting. If the
                // load fails, the image simply stays empty.
                if (!string.IsNullOrEmpty(Member.Avatar))
                {
                    ThreadHelper.QueueUserWorkItem(() =>
                    {
                        var result = ImageHelper.LoadImage(Global.ImagesUrl + Member.Avatar);
                        if (!result.IsSucc) return;
                        // The image is created and assigned inside DispatcherHelper.Invoke rather
                        // than on the worker thread.
                        DispatcherHelper.Invoke(() => { this.Image = new BitmapImage(result.Data); });
                    });
                }
                // Assigning through the setters runs OnAmountChanged and OnMemberGroupChanged,
                // which write the id and name back into Member. A new empty object is used when
                // the id is not in the cached lists.
                this.MemberLevel = Global.Setting.MemberLevels.FirstOrDefault(q => q.memberlevel_id == Member.MemberLevelId) ?? new sv_memberlevel();
                this.MemberGroup = Global.Setting.MemberGroups.FirstOrDefault(q => q.membergroup_id == Member.MemberGroupId) ?? new sv_membergroup();
                // An operator or referrer missing from the cached lists still appears as an object
                // carrying the stored id (and, for the referrer, the stored name). This keeps the
                // saved ids intact when the setters write them back into Member.
                if (this.Member.EmployeeId.HasValue)
                    this.Employee = Global.Setting.Employees.FirstOrDefault(q => q.OnlineId == this.Member.EmployeeId.Value) ?? new Employee() { OnlineId = this.Member.EmployeeId.Value };
                if (this.Member.ReferrerId.HasValue)
                    this.Referrer = Global.Setting.Members.FirstOrDefault(q => q.OnlineId == this.Member.ReferrerId.Value) ?? new Selvania.Model.Member() { OnlineId = this.Member.ReferrerId.Value, Name = this.Member.ReferrerName };
            }
        }
        /// <summary>
        /// 添加图片
        /// </summary>
        private void AddImage()
        {
            // The previous choice is dropped before the dialog opens, so cancelling leaves no
            // image and Bengin uploads nothing.
            this.Image = null;
            this.filePathOfImage = null;
            var openFileDialog = new System.Windows.Forms.OpenFileDialog()
            {
                Title = "请选择图片",
                Filter = "图片|*.jpg;*.png;*.jpeg;*.bmp"
            };
            var result = openFileDialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK) return;
            // The path is kept so Bengin can upload the original file; the preview is loaded
            // straight from it.
            this.filePathOfImage = openFileDialog.FileName;
            this.Image = new BitmapImage(new Uri(this.filePathOfImage, UriKind.Absolute));
        }
        /// <summary>
        /// 验证
        /// </summary>
        /// <returns>是否通过</returns>
        private bool Verify()
        {
            //卡号
            if (string.IsNullOrEmpty(this.Member.CardNo))
            {
                View.Controls.TextPrompt.Show("请输入卡号", 1000);
                return false;
            }
            //姓名
            if (string.IsNullOrWhiteSpace(this.Member.Name))
            {
                View.Controls.TextPrompt.Show("请输入姓名", 1000);
                return false;
            }
            //手机
            if (string.IsNullOrEmpty(this.Member.Phone))
            {
                View.Controls.TextPrompt.Show("请输入手机", 1000);
                return false;
            }
            if (!RegexHelper.IsMatch(this.Member.Phone, RegularType.Phone, RegexOptions.IgnoreCase))
            {
                View.Controls.TextPrompt.Show("请输入正确的手机", 1000);
                return false;
            }
            // 到期时间
            if (this.Member.ExpiredDate.HasValue && this.Member.ExpiredDate.Value <= DateTime.Now)
            {
                View.Controls.TextPrompt.Show("请选择到期时间", 1000);
                return false;
            }
            //email
            if (!string.IsNullOrEmpty(this.Member.Email))
            {
                if (!RegexHelper.IsMatch(this.Member.Email, RegularType.EMail, RegexOptions.IgnoreCase))
                {
                    View.Controls.TextPrompt.Show("请输入正确的email", 1000);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 充值值或会员等级变化
        /// </summary>
        private void OnAmountChanged()
        {
            bool isCal = false; UserModuleConfigdetailModel detail = null;
            if (this.MemberLevel != null)
            {
                this.Member.MemberLevelId = this.MemberLevel.memberlevel_id;
                this.Member.MemberLevelName = this.MemberLevel.sv_ml_name;
                // Promotion details are read from the shop's user configuration on every call; the
                // one matching the current level id applies.
                var details = DataHelper.GetUserConfigDetails("Preferential", "TopUpGiving");
                if (details != null && details.Count > 0)
                {
                    detail = details.FirstOrDefault(q => q.sv_user_leveltype_id == this.MemberLevel.memberlevel_id);
                    // isCal is true only when all of these hold: a detail exists for the level, it
                    // is enabled, its value is positive, the amount is set, and the amount is at
                    // least the detail's threshold. For example, with a threshold of 100, a top-up
                    // of 99 gives no bonus.
                    isCal = !(detail == null || detail.sv_detail_is_enable == false || detail.sv_detail_value.ToObject<decimal>() <= 0 ||
                         Amount == null || Amount < (decimal)detail.sv_detali_proportionalue);
                }
            }
            // Without an applicable promotion every bonus output is reset. An earlier bonus
            // therefore does not linger after the amount drops below the threshold or the level
            // changes.
            if (!isCal)
            {
                this.AmountOfGive = null;
                this.Tips = null;
                this.integral = null;
                this.Member.GivingType = 0;
                this.Member.AmountOfActivity = 0;
                return;
            }
            var rechargeAmount = this.Amount.Value;
            var givingMethodValue = detail.sv_detail_value.ToObject<decimal>();
            var giveAmount = givingMethodValue;
            // Commission type 1 treats the value as a percentage of the recharge: a value of 5 on
            // a 200 top-up gives 5 × 200 / 100 = 10. Otherwise the value itself is a fixed bonus.
            if (detail.sv_p_commissiontype == 1)
            {
                giveAmount = (givingMethodValue * rechargeAmount) / 100;
            }
            if (detail.sv_user_givingtype == 1)//赠送积分
            {
                // Points are truncated, so a 10.8 bonus gives 10 points. The cash gift is cleared
                // so that only one kind of bonus is saved and printed.
                this.integral = (int)giveAmount;
                this.AmountOfGive = null;
                if (detail.sv_p_commissiontype == 1)
                {
                    this.Tips = $"活动充值满{detail.sv_detali_proportionalue.ToString("0.##")}元，赠送{givingMethodValue.ToString("0.#")}%积分，合计充值{rechargeAmount.ToString("0.##")}元，获得{giveAmount.ToString("0.##")}积分";
                }
                else
                {
                    this.Tips = $"活动充值满{detail.sv_detali_proportionalue.ToString("0.##")}元，赠送{giveAmount.ToString("0.##")}积分";
                }
            }
            else
            {
                // A cash bonus keeps its decimals in AmountOfGive, which mode 0 saves as the gift
                // amount.
                this.AmountOfGive = giveAmount;
                this.integral = null;
                if (detail.sv_p_commissiontype == 1)
                {
                    this.Tips = $"活动充值满{detail.sv_detali_proportionalue.ToString("0.##")}元，赠送{givingMethodValue.ToString("0.#")}%现金，合计充值{rechargeAmount.ToString("0.##")}元，获得{giveAmount.ToString("0.##")}现金";
                }
                else
                {
                    this.Tips = $"活动充值满{detail.sv_detali_proportionalue.ToString("0.##")}元，赠送{giveAmount.ToString("0.##")}现金";
                }
            }
            this.Member.GivingType = detail.sv_user_givingtype;//赠送方式：0-余额，1-积分
            // AmountOfActivity is truncated to an int whichever kind of bonus applies, e.g. 10.8
            // becomes 10.
            this.Member.AmountOfActivity = (int)giveAmount;
        }
        /// <summary>
        /// 推荐人变化
        /// </summary>
        private void OnReferrerChanged()
        {
            if (this.Referrer == null)
            {
                this.Member.ReferrerId = null;
                this.Member.ReferrerName = null;
                return;
            }
            this.Member.ReferrerId = this.Referrer.OnlineId;
            this.Member.ReferrerName = this.Referrer.Name;
        }
        /// <summary>
        /// 分组变化
        /// </summary>
        private void OnMemberGroupChanged()
        {
            if (this.MemberGroup == null)
            {
                // Without a group the id becomes 0 rather than null.
                this.Member.MemberGroupId = 0;
                this.Member.MemberGroupName = null;
                return;
            }
            this.Member.MemberGroupId = this.MemberGroup.membergroup_id;
            this.Member.MemberGroupName = this.MemberGroup.sv_mg_name;
        }
        /// <summary>
        /// 开始处理
        /// </summary>
        private void Bengin()
        {
            // The loading prompt stays up until the finally block closes it on the UI thread.
            var loading = new MelveLor.View.Controls.Loading("正在上传数据...");
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                // Early returns below leave this result as constructed with only Msg set. The
                // finally block still runs and reports that message.
                var result = new ResultInfo<bool>();
                try
                {
                    IC4442Result ic4442Result = new IC4442Result();
                    // The card is written only for new members and reissues, and only when the
                    // hardware setting is enabled. A failed device check or write stops the
                    // process before any upload or save.
                    if ((Mode == 0 || Mode == 2) && DataHelper.GetUserConfigIsEnable("SetTardware", "SetTardware_port", false))//0-新增，2-补卡//是否开启写卡
                    {
                        ic4442Result = URFHelper.URFCheckICDevice(0, 115200);
                        if (!ic4442Result.Success)
                        {
                            result.Msg = ic4442Result.Message;
                            return;
                        }
                        // The number written is prefixed with its length as two digits and padded
                        // with a trailing 0 to an even length. For example, "12345" becomes "05" +
                        // "12345" + "0" = "05123450", "123456" becomes "06123456", and an 11-digit
                        // number gets the prefix "11" plus a trailing 0, giving 14 characters.
                        var len = Member.CardNo.Length;
                        if (len > 0 && len < 10)
                        {
                            var temp = "0" + len;
                            if (len % 2 != 0)
                            {
                                ic4442Result = URFHelper.URFWriteCardNo(temp + Member.CardNo + 0, DataHelper.GetUserConfigValue("SetTardware", "SetTardware_pwd", ""), 0, 115200);
                            }
                            else
                            {
                                ic4442Result = URFHelper.URFWriteCardNo(temp + Member.CardNo, DataHelper.GetUserConfigValue("SetTardware", "SetTardware_pwd", ""), 0, 115200);
                            }
                        }
                        else
                        {
                            if (len % 2 != 0)
                            {
                                ic4442Result = URFHelper.URFWriteCardNo(len + Member.CardNo + 0, DataHelper.GetUserConfigValue("SetTardware", "SetTardware_pwd", ""), 0, 115200);
                            }
                            else
                            {
                                ic4442Result = URFHelper.URFWriteCardNo(len + Member.CardNo, DataHelper.GetUserConfigValue("SetTardware", "SetTardware_pwd", ""), 0, 115200);
                            }
                        }
                        if (!ic4442Result.Success)
                        {
                            result.Msg = ic4442Result.Message;
                            return;
                        }
                    }
                    #region 上传图片
                    // Only a newly picked file is uploaded; otherwise Member keeps its existing
                    // Avatar.
                    if (filePathOfImage != null)
                    {
                        JObject jsonObj = new JObject();
                        // The extension without its dot, such as "png", gives the file type. The
                        // stored name is a new GUID plus that extension, so each upload gets a
                        // fresh name.
                        string uploadFileType = Path.GetExtension(filePathOfImage).Remove(0, 1);
                        jsonObj.Add("FileName", String.Join(".", Guid.NewGuid().ToString(), uploadFileType));
                        jsonObj.Add("UploadFileType", uploadFileType);
                        jsonObj.Add("UserId", Global.Setting.UserInfo.user_id);
                        // The file bytes go into the JSON body, which Json.NET serializes as a
                        // base64 string.
                        jsonObj.Add("ImagesBytes", File.ReadAllBytes(filePathOfImage));
                        var httpHelper = new HttpHelper() { BaseUrl = Global.ImagesUrl };
                        var response = httpHelper.HttpPost<string>("api/UploadImg/UpLoadKindeditorImgStream", JsonConvert.SerializeObject(jsonObj));
                        if (!response.IsSucc)
                        {
                            result.Msg = $"{filePathOfImage}上传失败，错误信息：{response.Msg}";
                            return;
                        }
                        // The reply is stored as Avatar; Init later loads that value appended to
                        // Global.ImagesUrl.
                        this.Member.Avatar = response.Data;
                    }
                    #endregion
                    // Each mode calls its own service method with the session token, and its
                    // return replaces the result created above.
                    switch (Mode)
                    {
                        case 0:
                            result = MemberService.AddMember(Global.Setting.Token, Member);
                            break;
                        case 1:
                            result = MemberService.UpdateMember(Global.Setting.Token, Member);
                            break;
                        case 2:
                            result = MemberService.Reissue(Global.Setting.Token, Member);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The exception message goes to the log; the user sees a generic message
                    // instead.
                    AppLogger.Error(ex.Message);
                    result.Msg = "注册会员期间，应用程序发生错误";
                }
                finally
                {
                    DispatcherHelper.Invoke(() =>
                    {
                        // If the prompt was cancelled, the outcome is dropped: no message is
                        // shown, the form stays open and Completed is not raised.
                        if (loading.IsCancel) return;
                        loading.Close();
                        if (!result.IsSucc)
                        {
                            View.Controls.TextPrompt.Show(result.Msg, 1000);
                            return;
                        }
                        switch (Mode)
                        {
                            case 0:
                                View.Controls.TextPrompt.Show("添加成功", 1000);
                                break;
                            case 1:
                                View.Controls.TextPrompt.Show("修改成功", 1000);
                                break;
                            case 2:
                                View.Controls.TextPrompt.Show("补卡成功", 1000);
                                break;
                        }
                        element.Close();
                        // A receipt prints only when the setting is on and an amount, gift or
                        // points value exists; Pirnt reads the same fields.
                        if (Global.Setting.PrintOfRecharge && (Amount.HasValue || AmountOfGive.HasValue || integral.HasValue))
                            this.Pirnt();
                        // Balance and points are raised on the local object before it is passed
                        // on. In modes 1 and 2, AmountOfRecharge and AmountOfGive are whatever
                        // Member already held.
                        Member.Balance += this.Member.AmountOfRecharge + this.Member.AmountOfGive;
                        if (integral.HasValue) Member.IntegralSum += integral.Value;
                        var member = Member;
                        if (Mode != 0)
                        {
                            // For edits and reissues, the cached instance in
                            // Global.Setting.Members is updated in place with CopyTo and passed to
                            // Completed. Anything else holding that instance sees the changes.
                            member = Global.Setting.Members.First(q => q.OnlineId == member.OnlineId);
                            this.Member.CopyTo(member);
                        }
                        element.Completed?.Invoke(member);
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                }
            });
        }
        /// <summary>
        /// 打印
        /// </summary>
        private void Pirnt()
        {
            // The receipt record takes the shop name, date and payment method from Member, and
            // joins Remarks and Tips with a full-width semicolon, skipping empty ones.
            var record = new sv_memberrechargerecord
            {
                memberuserName = this.Member.ShopName,
                sv_mrr_type = (int)RechargeType.Present,
                sv_mrr_date = this.Member.CreatedDate,
                sv_mrr_desc = string.Join("；", new List<string> { this.Member.Remarks, this.Tips }.Where(q => !string.IsNullOrEmpty(q))),
                sv_mrr_payment = this.Member.PaymentMethod,
            };
            // Only values that are set go on the record; unset ones keep the record's defaults.
            if (Amount.HasValue)
                record.sv_mrr_money = this.Amount.Value;
            if (AmountOfGive.HasValue)
                record.sv_mrr_present = this.AmountOfGive.Value;
            if (integral.HasValue)
                record.sv_detail_value = this.integral.Value;
            var printData = record.ToMemberTemplateData(this.Member);
            new MelveLor.View.Print.PrintBuilder() { MemberTemplateData = printData, PrinterTemplateType = PrinterTemplateType.RechargeGive }.Print();
        }
    }
}
