/*
 * Wraps an instrument reached through an ApplentHID object in a WinForms user control, turning
 * each public method into one text command or query for that object. Callers set VID and PID,
 * which are stored on the shared HID object, then call OpenDevice; it hands over the control's
 * window handle and records "attached" or "detached" in _devicestate. Setters send a keyword plus
 * the caller's string through SendCMD, and getters return what GetData answers for a query ending
 * in a question mark. WndProc watches device-change window messages, updates the same state field
 * and raises ChangeState on each matching arrival or removal.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Applent_HID;

namespace ctlAT826Communication
{
    public partial class ctlAT826 : UserControl
    {
        /// <summary>
        /// Single HID object used by every command, by the VID and PID properties and by WndProc.
        /// </summary>
        private ApplentHID myApplentHID = new ApplentHID();

        /// <summary>
        /// InitializeComponent builds the title label and sets Visible to false last, so the
        /// control starts hidden.
        /// </summary>
        public ctlAT826()
        {
            InitializeComponent();
        }

        #region 本地私有字段

        #endregion
        #region 枚举类型和类型容器

        /// <summary>
        /// Holds "attached" or "detached"; it stays null until OpenDevice runs or a matching device
        /// message arrives, so DeviceState can return null at first.
        /// </summary>
        private string _devicestate;//存储Changstate事件消息的对像类

        #endregion
        #region 私有属性和方法
        #endregion
        #region 公有属性和方法
        /// <summary>
        /// 设备VID
        /// </summary>
        public string VID
        {
            // Passes straight through to the HID object with no checks; OpenDevice takes no IDs of
            // its own, so set VID and PID before calling it.
            set { myApplentHID.VID = value; }
            get { return myApplentHID.VID; }
        }
        /// <summary>
        /// 设备PID
        /// </summary>
        public string PID
        {
            set { myApplentHID.PID = value; }
            get { return myApplentHID.PID; }
        }
        /// <summary>
        /// 打开设备
        /// </summary>
        /// <returns>true:打开成功,false:打开失败</returns>
        public bool OpenDevice()
        {
            // Reading Handle creates the control's window if it does not exist yet; this is the
            // same window whose WndProc receives the device-change messages below.
            myApplentHID.Handle = this.Handle;
            // State is updated from the search result, but ChangeState is not raised here, so
            // callers must use the return value or DeviceState after opening.
            if (myApplentHID.FindTheHid() == true)
            {
                _devicestate = "attached";
                return true;
            }
            else
            {
                _devicestate = "detached";
                return false;
            }
        }
        /// <summary>
        /// 关闭设备
        /// </summary>
        public void CloseDevice()
        {
            // Leaves _devicestate unchanged, so DeviceState still reports the last value after
            // closing.
            myApplentHID.CloseApplentHID();
        }
        /// <summary>
        /// 取得设备状态
        /// </summary>
        public string DeviceState
        {
            get
            {
                return _devicestate;
            }
        }
        /// <summary>
        /// 获取设备的ID名
        /// </summary>
        /// <returns>设备的ID名</returns>
        public string GetIDN()
        {
            // Queries return GetData's string as is, with no parsing or error check.
            return myApplentHID.GetData("idn?");
        }
        /// <summary>
        /// 设置显示页(00!09)
        /// </summary>
        /// <param name="DispPage"></param>
        public void SetDispPage(string DispPage)
        {
            // Setters append the argument after one space with no validation; SetDispPage("05")
            // sends "disp:page 05", and a null argument sends "disp:page " because string
            // concatenation treats null as empty.
            myApplentHID.SendCMD("disp:page " + DispPage);
        }
        /// <summary>
        /// 获取显示页
        /// </summary>
        /// <returns>00!09显示页</returns>
        public string GetDispPage()
        {
            return myApplentHID.GetData("disp:page?");
        }
        /// <summary>
        /// 设置显示行
        /// </summary>
        /// <param name="DispLine">字符格式</param>
        public void SetDispLine(string DispLine)
        {
            myApplentHID.SendCMD("disp:line " + DispLine);
        }
        /// <summary>
        /// 设置主功能
        /// </summary>
        /// <param name="FuncMain">主功能：CDF|QF|QRF|VSF|DRF|LRCF</param>
        public void SetFuncMain(string FuncMain)
        {
            myApplentHID.SendCMD("func:main " + FuncMain);
        }
        /// <summary>
        /// 获取功能主设定值
        /// </summary>
        /// <returns>基前:CDF|QF|QRF|VSF|DRF|LRCF基后:CD|Q|QR|RS|D|LS</returns>
        public string GetFuncMain()
        {
            return myApplentHID.GetData("func:main?");
        }
        /// <summary>
        /// 获取功能主事实值
        /// </summary>
        /// <returns>基前:CD|Q|QR|RS|D|LS 基后:CDF|QF|QRF|VSF|DRF|LRCF</returns>
        public string GetFuncMainFact()
        {
            return myApplentHID.GetData("func:main:fact?");
        }
        /// <summary>
        /// 设置副功能
        /// </summary>
        /// <param name="FuncSub">LS|PS|LTZ|LTH（此功能项查不到）</param>
        public void SetFuncSub(string FuncSub)
        {
            myApplentHID.SendCMD("func:sub " + FuncSub);
        }
        /// <summary>
        /// 获取副功能设定值
        /// </summary>
        /// <returns>LS|PS|LTZ|LTH</returns>
        public string GetFuncSub()
        {
            return myApplentHID.GetData("func:sub?");
        }
        /// <summary>
        /// 获取功能副事实值
        /// </summary>
        /// <returns>LS:判断条件设定LS(串联),LP(并联)|PS:功能条件设定－－S(串联),－P(并联)|LTZ:相角有效－－Z,－－－|LTH:等效电阻－－H,－－－</returns>
        public string GetFunSubFact()
        {
            return myApplentHID.GetData("func:sub:fact?");
        }
        /// <summary>
        /// 设置等效电路
        /// </summary>
        /// <param name="FuncEqu">EUQ:自动(AUTO),串联(SERI),并联(PARA),判断等效电路(DET)</param>
        public void SetFuncEqu(string FuncEqu)
        {
            myApplentHID.SendCMD("func:equ " + FuncEqu);
        }
        /// <summary>
        /// 获取等效电路设定值
        /// </summary>
        /// <returns>EUQ:自动(AUTO),串联(SERI),并联(PARA),判断等效电路(DET)</returns>
        public string GetFuncEqu()
        {
            return myApplentHID.GetData("func:equ?");
        }
        /// <summary>
        /// 获取等效电路事实值
        /// </summary>
        /// <returns>EUQ</returns>
        public string GetFuncEquFact()
        {
            return myApplentHID.GetData("func:equ:fact?");
        }
        /// <summary>
        /// 设置换挡
        /// </summary>
        /// <param name="FuncRange"> 0|1|2|3|4|5|6|7(7档位:0.3ohm、3ohm、30ohm、300ohm、3kohm、30kohm、300kohm)</param>
        public void SetFuncRange(string FuncRange)
        {
            // The keyword is "rang"; SetFuncRange("3") sends "func:rang 3".
            myApplentHID.SendCMD("func:rang " + FuncRange);
        }
        /// <summary>
        /// 获取换挡设定值
        /// </summary>
        /// <returns>0&#x223C;7</returns>
        public string GetFuncRange()
        {
            return myApplentHID.GetData("func:rang?");
        }
        /// <summary>
        /// 设置自动换挡
        /// </summary>
        /// <param name="FuncRangeAuto">自动换挡：0(off),1(on)</param>
        public void SetFuncRangeAuto(string FuncRangeAuto)
        {
            myApplentHID.SendCMD("func:rang:auto " + FuncRangeAuto);
        }
        /// <summary>
        /// 获取自动换挡设定值
        /// </summary>
        /// <returns>自动换挡：0(off),1(on)</returns>
        public string GetFuncRangeAuto()
        {
            return myApplentHID.GetData("func:rang:auto?");
        }
        /// <summary>
        /// 设置测试频率
        /// </summary>
        /// <param name="Freq">Freq(from 1kHz to 20kHz with 100Hz/step)</param>
        public void SetFreq(string Freq)
        {
            myApplentHID.SendCMD("freq " + Freq);
        }
        /// <summary>
        /// 获取测试频率设定值
        /// </summary>
        /// <returns>"Freq(from 1kHz to 20kHz with 100Hz/step)</returns>
        public string GetFreq()
        {
            return myApplentHID.GetData("freq?");
        }
        /// <summary>
        /// 设置测试速度（阿帕特）
        /// </summary>
        /// <param name="Aper">SLOW|MED|FAST</param>
        public void SetAper(string Aper)
        {
            myApplentHID.SendCMD("aper " + Aper);
        }
        /// <summary>
        /// 获取测试速度设定值（阿帕特）
        /// </summary>
        /// <returns>SLOW|MED|FAST</returns>
        public string GetAper()
        {
            return myApplentHID.GetData("aper?");
        }
        /// <summary>
        /// 获取当前的数据集（10组）
        /// </summary>
        /// <returns>当前的数据集（10组）</returns>
        public string GetFetc()
        {
            // The whole data set comes back as one string; splitting it into groups is left to the
            // caller.
            return myApplentHID.GetData("fetc?");
        }
        /// <summary>
        /// 执行校开
        /// </summary>
        public void CorrOpen()
        {
            // Correction commands take no argument, so the text is sent exactly as written.
            myApplentHID.SendCMD("corr:open");
        }
        /// <summary>
        /// 执行校短
        /// </summary>
        public void CorrShort()
        {
            myApplentHID.SendCMD("corr:short");
        }
        /// <summary>
        /// 设置系统按键功能
        /// </summary>
        /// <param name="SystKeyl">脚注禁止（NFS）或者开启正常功能（NOR）</param>
        public void SetSystKeyl(string SystKeyl)
        {
            myApplentHID.SendCMD("syst:keyl " + SystKeyl);
        }
        /// <summary>
        /// 设置系统保持功能
        /// </summary>
        /// <param name="SystHold">开启（ON）或者关闭（OFF）</param>
        public void SetSystHold(string SystHold)
        {
            myApplentHID.SendCMD("syst:hold " + SystHold);
        }
        /// <summary>
        /// 复位
        /// </summary>
        public void RST()
        {
            // Sends "rst" and does not touch _devicestate.
            myApplentHID.SendCMD("rst");
        }
        #endregion

        #region 事件定义


        /// <summary>
        /// Handlers get the control as sender and the new state string inside
        /// AT826StateChangeEventArgs.
        /// </summary>
        public delegate void ChangeStateEventHandle(object sender, AT826StateChangeEventArgs e);

        /// <summary>
        /// Raised only from WndProc, so it runs on the thread that owns the control's window.
        /// </summary>
        public event ChangeStateEventHandle ChangeState;

        #endregion

        #region 设备自动检测功能




        #region 设备自动检测窗口消息
        /// <summary>
        /// 侦测设备状态改变
        /// </summary>
        /// <param name="m">USB事件消息（事件的Type DeviceType,Device Name）</param>
        protected override void WndProc(ref Message m)
        {
            // Any exception from the HID checks or from a ChangeState handler is caught and
            // dropped, so the state field may hold a value whose event never finished.
            try
            {
                if (m.Msg == myApplentHID.WM_DEVICECHANGE) // incomming event?
                {
                    // WParam carries the event code; only arrival and remove-complete are handled
                    // here.
                    if (m.WParam.ToInt32() == myApplentHID.DBT_DEVICEARRIVAL) // usb device
                    {
                        // LParam goes to DeviceNameMatch, so messages for other devices change
                        // nothing.
                        if (myApplentHID.DeviceNameMatch(m.LParam))  // see if our device
                        {
                            // A matching arrival runs the full search again, so a device that
                            // matches by name but is not found still ends as detached, and the
                            // event fires in both cases.
                            if (myApplentHID.FindTheHid())
                            {
                                _devicestate = "attached";
                                if (ChangeState != null)
                                    ChangeState(this, new AT826StateChangeEventArgs(_devicestate));
                            }
                            else
                            {
                                _devicestate = "detached";
                                if (ChangeState != null)
                                    ChangeState(this, new AT826StateChangeEventArgs(_devicestate));
                            }
                        }
                    }
                    else
                        if (m.WParam.ToInt32() == myApplentHID.DBT_DEVICEREMOVECOMPLETE) // device removed
                        {
                            // Removal only checks the name and marks detached; it does not call
                            // CloseDevice.
                            if (myApplentHID.DeviceNameMatch(m.LParam))
                            {
                                _devicestate = "detached";
                                if (ChangeState != null)
                                    ChangeState(this, new AT826StateChangeEventArgs(_devicestate));
                            }
                        }
                }
            }
            catch (Exception)
            {
            }
            // Base processing runs after the state handling and outside its try, so every message
            // still reaches the default window procedure.
            base.WndProc(ref m);
        }
        #endregion


        #endregion
    }
}
