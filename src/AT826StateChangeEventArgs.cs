/*
 * Carries the device state text for a ChangeState event; it is set once by the constructor and can
 * only be read afterwards.
 */
using System;

namespace ctlAT826Communication
{
    /// <summary>
    /// ChangeState事件参数
    /// </summary>
    public class AT826StateChangeEventArgs : EventArgs
    {
        private string _state;

        public AT826StateChangeEventArgs(string State)
        {
            _state = State;
        }
        /// <summary>
        /// 设备状态："attached" 或 "detached"，与DeviceState相同
        /// </summary>
        public string State
        {
            get { return _state; }
        }
    }
}
