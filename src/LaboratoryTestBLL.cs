/*
 * Forwards laboratory test queries to a LaboratoryTestDAL. It applies add, update or delete to
 * each record according to its OperationType and adds up the counts the DAL returns into a summary
 * message. The laboratoryTest property creates a new DAL object on every access, so each query and
 * each row operation gets its own instance.
 */
using CnasLocalIDAL;
using CnasSynchronousCommon;
using CnasSynchrousModel;
using System;
using System.Collections.Generic;
using SyncLocalDAL;

namespace ZenveRex
{
    public class LaboratoryTestBLL
    {
        public ILaboratoryTest laboratoryTest
        {
            get
            {
                return new LaboratoryTestDAL();
            }
        }

        public List<LaboratoryTest> GetLaboratoryTestData()
        {
            return laboratoryTest.GetAllLaboratoryTests();
        }

        public List<LaboratoryTest> GetLaboratoryTestDataByTypeAndDate(Dictionary<string, string> dict)
        {
            return laboratoryTest.GetLaboratoryTestsByTypeAndDate(dict);
        }

        public List<LaboratoryTest> GetLaboratoryTestDataByNoUpLoad()
        {
            return laboratoryTest.GetLaboratoryTestsByNoUpLoad();
        }


        /// <summary>
        /// Records are processed in list order. A null or unrecognized OperationType is skipped
        /// without being counted. If any DAL call throws, the loop stops at that row, StrMsg is
        /// left unset, and only StrErrorMsg carries the exception message, so counts for earlier
        /// rows are not reported.
        /// </summary>
        public ReturnValue<LaboratoryTest> SaveLaboratoryData(List<LaboratoryTest> laboratories)
        {
            ReturnValue<LaboratoryTest> returnValue = new ReturnValue<LaboratoryTest>();
            int iAddSum = 0, iUpdateSum = 0, iDelateSum = 0;
            try
            {
                foreach (LaboratoryTest laboratory in laboratories)
                {
                    if (laboratory.OperationType == null)
                        continue;

                    // Matching is case-insensitive through ToLower. For example, two "Add" records
                    // each returning 1 and one "DELETE" record returning 1 give counts of 2, 0 and
                    // 1 in the message.
                    switch (laboratory.OperationType.ToLower())
                    {
                        case "add":
                            {
                                iAddSum += laboratoryTest.InsertLaboratory(laboratory);
                                break;
                            }
                        case "update":
                            {
                                iUpdateSum += laboratoryTest.UpdateLaboratory(laboratory);
                                break;
                            }
                        case "delete":
                            {
                                iDelateSum += laboratoryTest.DeleteLaboratory(laboratory);
                                break;
                            }
                    }

                }

                returnValue.StrMsg = string.Format("成功插入{0}条化验数据，更新{1}条化验数据，删除{2}条化验数据", iAddSum, iUpdateSum, iDelateSum);
            }
            catch (Exception ex)
            {
                returnValue.StrErrorMsg = ex.Message;
            }
            return returnValue;
        }


        /// <summary>
        /// Single-record form with the same dispatch, so at most one of the three counters becomes
        /// non-zero. A null laboratory argument throws when OperationType is read, and that error
        /// is reported through StrErrorMsg.
        /// </summary>
        public ReturnValue<LaboratoryTest> SaveLaboratoryData(LaboratoryTest laboratory)
        {
            ReturnValue<LaboratoryTest> returnValue = new ReturnValue<LaboratoryTest>();
            int iAddSum = 0, iUpdateSum = 0, iDelateSum = 0;

            try
            {
                if (laboratory.OperationType != null)
                {
                    switch (laboratory.OperationType.ToLower())
                    {
                        case "add":
                            {
                                iAddSum += laboratoryTest.InsertLaboratory(laboratory);
                                break;
                            }
                        case "update":
                            {
                                iUpdateSum += laboratoryTest.UpdateLaboratory(laboratory);
                                break;
                            }
                        case "delete":
                            {
                                iDelateSum += laboratoryTest.DeleteLaboratory(laboratory);
                                break;
                            }
                    }
                }

                returnValue.StrMsg = string.Format("成功插入{0}条化验数据，更新{1}条化验数据，删除{2}条化验数据", iAddSum, iUpdateSum, iDelateSum);
            }
            catch (Exception ex)
            {
                returnValue.StrErrorMsg = ex.Message;
            }

            return returnValue;
        }
    }
}
