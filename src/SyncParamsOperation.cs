/*
 * Checks sync field mappings against a list of SyncParamasInfo entries. It tests whether a
 * source/target table pair is present, whether a source or target field is already mapped, and
 * whether a field name is reserved. All comparisons are plain string equality and therefore
 * case-sensitive.
 */
using CnasSynchrousModel;
using CnasSynchronousCommon;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenveRex
{
    public class SyncParamsOperation
    {
        /// <summary>
        /// Contains is case-sensitive, so "ID" is reserved but "id" is not. The source list starts
        /// empty and nothing here adds to it, so CheckSourceKeepField always returns false.
        /// </summary>
        List<string> lstTargetKeepField = new List<string>() { "ID" };
        List<string> lstSourceKeepField = new List<string>();
        /// <summary>
        /// 校验同步字段是否重复
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="strSourceTable"></param>
        /// <param name="strTargetTable"></param>
        /// <returns></returns>
        public bool CheckTableIfRepeat(List<SyncParamasInfo> lst,string strSourceTable,string strTargetTable) {
            bool ifRepeat = false;
            if (lst.Count > 0)
            {
                // Returns true only when the list is non-empty and no entry has this exact
                // source/target table pair. An empty list gives false, and so does a list that
                // already holds the pair.
                if (!(lst.Where(s => s.SourceTable == strSourceTable && s.TargetTable == strTargetTable).Count() > 0)) ifRepeat = true;
            }
            return ifRepeat;
        }

        public bool CheckSourceFieldRepeat(List<SyncParamasInfo> lst, string strSourceTable,string strSourceField)
        {
            bool ifRepeat= false;
            // True when any entry maps this field of this source table.
            if (lst.Where(s => s.SourceTable == strSourceTable && s.SourceField==strSourceField).Count()>0) ifRepeat = true;
            return ifRepeat;
        }

        public bool CheckTargetFieldRepeat(List<SyncParamasInfo> lst, string strTargetTable,string strTargetField)
        {
            bool ifRepeat = false;
            if (lst.Where(s => s.TargetTable == strTargetTable && s.TargetField == strTargetField).Count() > 0) ifRepeat = true;
            return ifRepeat;
        }

        public bool CheckTargetKeepField(string strTargetField) { 
           if(lstTargetKeepField.Contains(strTargetField)) return true;
           else return false;
        }

        public bool CheckSourceKeepField(string strSourceField)
        {
            if (lstSourceKeepField.Contains(strSourceField)) return true;
            else return false;
        }
    }
}
