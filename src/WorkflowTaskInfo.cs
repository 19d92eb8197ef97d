/*
 * Holds one node of a workflow task tree, linked to its parent through ID and ParentID, and builds
 * such nodes from a task manager. LoadTaskManager creates a root node for the workflow, then one
 * node per process task through LoadProcessTask and ConstructProcessTaskInfo, each one parented to
 * the workflow name. The NODETYPE constants give integer codes for the kinds of node the tree can
 * hold.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraTreeList;

namespace SuperMap.Desktop
{
    /// <summary>
    /// 工作流程任务信息
    /// </summary>
    internal class WorkflowTaskInfo
    {
        public const int NODETYPE_NONE = 0;
        public const int NODETYPE_WORKFLOW = 1;
        public const int NODETYPE_PROCESS = 2;
        public const int NODETYPE_INPUTDATAS = 3;
        public const int NODETYPE_OUTPUTDATAS = 4;
        public const int NODETYPE_PARAMETERS = 5;

        public const int NODETYPE_INPUTDATA = 6;
        public const int NODETYPE_OUTPUTDATA = 7;
        public const int NODETYPE_PARAMETER = 8;

        #region 字段,属性

        private string m_name;
        private string m_ID;
        private string m_parentID;
        /// <summary>
        /// Copied from the task's Percent when the node is built; nothing here updates it
        /// afterwards.
        /// </summary>
        private int m_percentInfo;
        private string m_message;
        private string m_timeSpan;


        private string m_dataType;

        /// <summary>
        /// BaseBean的值类型,Parameter和Data表示的参数类型 eg:Double
        /// </summary>
        public string DataType
        {
            get { return m_dataType; }
            set { m_dataType = value; }
        }

        private string m_value;

        /// <summary>
        /// BaseBean的值
        /// </summary>
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        private bool m_isRequired;

        public bool IsRequired
        {
            get { return m_isRequired; }
            set { m_isRequired = value; }
        }
       

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// ID
        /// </summary>
        public string ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        /// <summary>
        /// 父ID
        /// </summary>
        public string ParentID
        {
            get { return m_parentID; }
            set { m_parentID = value; }
        }

        /// <summary>
        /// 进度
        /// </summary>
        public int PercentInfo
        {
            get { return m_percentInfo; }
            set { m_percentInfo = value; }
        }

        /// <summary>
        /// 耗时
        /// </summary>
        public string Cost
        {
            get { return m_timeSpan; }
            set { m_timeSpan = value; }
        }       
        #endregion

        #region 构造函数 

        /// <summary>
        /// Every other field keeps its default: null strings, 0 percent and false for IsRequired.
        /// </summary>
        public WorkflowTaskInfo(string name, string id, string parentID)
        {
            m_name = name;
            m_ID = id;
            m_parentID = parentID;
        }

        #endregion 

        #region 公共方法
       

        public static List<WorkflowTaskInfo> LoadTaskManager(TaskManager taskManager)
        {
            List<WorkflowTaskInfo> list = new List<WorkflowTaskInfo>();
           // The workflow name is both the root's name and its ID, with an empty parent. Process
           // nodes use that name as their ParentID, which links them under this root.
           WorkflowTaskInfo workflowTask = new WorkflowTaskInfo(taskManager.Workflow.Name, taskManager.Workflow.Name, "");
            list.Add(workflowTask);
            // Process nodes follow the root in the order that Tasks.Values enumerates them.
            foreach (ProcessTask processTask in taskManager.Tasks.Values)
            {
                list.AddRange(LoadProcessTask(taskManager.Workflow.Name, processTask));
            }
            return list;
        }

        public static List<WorkflowTaskInfo> LoadProcessTask(string parentId, ProcessTask task)
        {
            List<WorkflowTaskInfo> processTaskInfos = new List<WorkflowTaskInfo>();
            // Returns a one-element list so that LoadTaskManager can add it with AddRange.
            WorkflowTaskInfo processTaskInfo = WorkflowTaskInfo.ConstructProcessTaskInfo(parentId, task);
            processTaskInfos.Add(processTaskInfo);
            return processTaskInfos;
        }

        public static WorkflowTaskInfo ConstructProcessTaskInfo(string parentID, ProcessTask task)
        {
            // The ID joins the parent and the process name with an underscore; for example, parent
            // "Flow" and process "Buffer" give "Flow_Buffer". Two tasks with the same process name
            // under one workflow therefore get equal IDs.
            WorkflowTaskInfo processInfo = new WorkflowTaskInfo(task.ProcessName, parentID + "_" + task.ProcessName, parentID);
            // Only the name and Percent come from the task. Value, DataType and Cost are set to
            // the same strings for every process.
            processInfo.PercentInfo = task.Percent;
            processInfo.Value = "Test";
            processInfo.DataType = "Process";
            processInfo.Cost = "1天";
            return processInfo;
        }

        #endregion

        #region 事件函数
        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {           
        }

        private void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
          
        }

        private void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {           
        }
        #endregion

    }
}
