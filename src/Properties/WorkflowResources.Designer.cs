namespace SuperMap.Desktop.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class WorkflowResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WorkflowResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SuperMap.Desktop.Properties.WorkflowResources", typeof(WorkflowResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string String_Label_InputWofkflowName {
            get {
                return ResourceManager.GetString("String_Label_InputWofkflowName", resourceCulture);
            }
        }

		internal static string String_LicenseException_Message {
			get {
				return ResourceManager.GetString("String_LicenseException_Message", resourceCulture);
			}
		}

		internal static string String_Message_WorkflowIsExist {
            get {
                return ResourceManager.GetString("String_Message_WorkflowIsExist", resourceCulture);
            }
        }

        internal static string String_ModelName {
            get {
                return ResourceManager.GetString("String_ModelName", resourceCulture);
            }
        }

        internal static string String_Output_ModelFile_Succeed {
            get {
                return ResourceManager.GetString("String_Output_ModelFile_Succeed", resourceCulture);
            }
        }

        internal static string String_SaveAsWorkflow {
            get {
                return ResourceManager.GetString("String_SaveAsWorkflow", resourceCulture);
            }
        }

        internal static string String_SaveAsWorkflowNameIsNoeLow {
            get {
                return ResourceManager.GetString("String_SaveAsWorkflowNameIsNoeLow", resourceCulture);
            }
        }

        internal static string String_SaveWorkflow {
            get {
                return ResourceManager.GetString("String_SaveWorkflow", resourceCulture);
            }
        }

        internal static string String_WorkflowClosingTip {
            get {
                return ResourceManager.GetString("String_WorkflowClosingTip", resourceCulture);
            }
        }

        internal static string String_WorkflowNoError {
            get {
                return ResourceManager.GetString("String_WorkflowNoError", resourceCulture);
            }
        }

        internal static string String_Workflows {
            get {
                return ResourceManager.GetString("String_Workflows", resourceCulture);
            }
        }
    }
}
