/*
 * Validates an instrument code against a list of configured instruments: blank and already-used
 * codes are rejected, and a separate check flags special characters.
 */
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZenveRex
{
    public class InstrumentCodeOperation
    {
        public int CheckInstrumentCode(string strCode,List<SyncInstrumentItemInfo> lstSyncInstrument)
        {
            // Returns 0 for null, empty or whitespace-only codes, -2 when the code is already in
            // the list, and 1 otherwise.
            if (strCode == null || strCode.Trim() == "")
                return 0;
            if (!CheckCodeRepeat(strCode, lstSyncInstrument))
                return -2;

            return 1;
        }

        /// <summary>
        /// 检查编码是否重复
        /// </summary>
        private bool CheckCodeRepeat(string strCode, List<SyncInstrumentItemInfo> lstSyncInstrument)
        {
            bool result = true;
            // The comparison is exact and untrimmed, so a code with a leading space differs from
            // the same code without it.
            List<SyncInstrumentItemInfo> tmpLst = lstSyncInstrument.Where(s => s.Code == strCode).ToList();
            if (tmpLst != null && tmpLst.Count > 0)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 方法说明：判断字符串是否含有特殊字符
        /// </summary>
        /// <returns>无特殊字符返回false,有特殊字符返回true</returns>
        public bool isSpecialChar(string strCheckString)
        {
            // Underscore and period count as special, as do newline, carriage return and tab.
            Regex r1 = new Regex("[_.`~!@#$%^&*()+=|{}':;',\\[\\]<>/?~！@#￥%……&*（）——+|{}【】‘；：”“’。，、？]|\\n|\\r|\\t");
            if (r1.IsMatch(strCheckString))
            {
                return true;
            }
            else
            {
                return false;
            }

        }

    }
}
