/*
 * Holds one HB-Reg project's parameter set, reads it from and writes it to an XML project file,
 * and tracks unsaved changes. Projects come from the static Create, which imports a CSV data file,
 * or from OpenProject, which loads an existing project file. Both then build a UtilityManager from
 * the project file's name and folder, and connect every parameter part's DirtyChanged event back
 * to the project. Data and demographics paths are absolute in memory but written relative to the
 * project file, then restored after each save. Parts feed QueryErrors, and the demographic data
 * feeds the Covariates list.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using BRASATEC.Application;
using BRASATEC.Data;
using BRASATEC.Data.HB;
using BRASATEC.Data.HBReg;
using BRASATEC.Analysis.HBReg.Utilities;

namespace BRASATEC.Analysis.HBReg.Project
{
    /// <summary>
    /// Nearly every member reads through Parameters, so the instance is only usable after Create or
    /// OpenProject has filled it in.
    /// </summary>
    public class HBRegProject : IHBRegProject, IProject, ISupportErrorQueries, ISupportDirtyEvents, ICovariateInfoProvider
    {
        /// <summary>
        /// Stays null until Load or Create assigns it; members that read through it throw
        /// NullReferenceException before then.
        /// </summary>
        public HBRegProjectParams_v1_0_0 Parameters { get; private set; }
        /// <summary>
        /// While true, SetDirty does nothing, so values pushed into controls during UI setup don't
        /// mark the project changed; ClearDirty ignores this flag.
        /// </summary>
        public bool InitializingUI { get; set; } 

        /// <summary>
        /// Returns true only when Parameters ends up assigned; read and parse failures reach the
        /// caller as exceptions instead of false.
        /// </summary>
        protected bool Load( string strProjectFile, IInterfaceRequest IRequest )
        {
            try
            {
                // Set before reading so the relative paths stored in the file can be resolved
                // against this location below.
                this.strProjectFile = strProjectFile;

                XmlDocument doc = new XmlDocument();
                doc.Load(this.strProjectFile);

                // Only a document whose last node is named after the parameters type gets its
                // values read. Any other file returns false and leaves Parameters unset.
                if( doc.LastChild.Name == typeof(HBRegProjectParams_v1_0_0).Name )
                {
                    // Loaded with copy incase load fails.
                    Parameters = new HBRegProjectParams_v1_0_0();
                    // Values are read into a separate instance and copied in, so a failed read
                    // leaves Parameters empty.
                    Parameters.CopyValues(XmlSerializer<HBRegProjectParams_v1_0_0>.ReadFromFile(this.strProjectFile, "HBRegProject"));
                    // Save writes this path relative to the project file, so it is converted back
                    // here with the project file as the base.
                    Parameters.HBRegData.DataFile = PathHelpers.ToAbsolutePath(this.strProjectFile, Parameters.HBRegData.DataFile);

                    // The demographics file is optional; an empty value is left empty rather than
                    // converted.
                    if (!string.IsNullOrEmpty(Parameters.DemographicData.DemographicsFile))
                    {
                        Parameters.DemographicData.DemographicsFile = PathHelpers.ToAbsolutePath(this.strProjectFile, Parameters.DemographicData.DemographicsFile);
                    }

                    // A freshly loaded project matches its file, so it starts clean; this also
                    // raises DirtyChanged with NotDirty.
                    ClearDirty();
                }
            }
            catch (Exception)
            {
                throw; // Rethrow.  Callers will need to know something went wrong.
            }

            // False here means the file was readable XML but its last node did not name the
            // parameters type.
            return Parameters != null;
        }

        private string strProjectFile = string.Empty;
        /// <summary>
        /// Starts true so a project built by Create counts as unsaved, and QueryErrors reports it,
        /// until the first successful Save.
        /// </summary>
        private bool   bIsDirty = true;

        [XmlIgnore]
        public const string ProjectExtension = ".hbreg";

        [XmlIgnore]
        public const string ProjectFilter = "HB-Reg Project (*.hbreg)|*.hbreg||";

        #region IProject Members

        public string GetProjectFileName()
        {
            return string.Copy( strProjectFile );
        }

        public string GetProjectPath()
        {
            return System.IO.Path.GetDirectoryName(strProjectFile);
        }

        public string GetNotes()
        {
            return Parameters.Notes;
        }

        /// <summary>
        /// Marks the project dirty only when the text differs under string.Compare. The return is
        /// IsDirty, which may already be true from earlier edits, so true does not prove this call
        /// changed anything.
        /// </summary>
        public bool SetNotes( string strNotes )
        {
            if( string.Compare( Parameters.Notes, strNotes ) != 0 )
            {
                Parameters.Notes = strNotes;
                SetDirty();
            }

            return IsDirty;
        }

        /// <summary>
        /// Writes only when IsDirty or bIsMetaDirty is set; otherwise it returns OK without
        /// touching the file. With a request, No or Cancel is returned unwritten and both flags
        /// stay set. Yes, or no request at all, writes the file and returns OK.
        /// </summary>
        public DialogResult Save(IInterfaceRequest request = null)
        {
            if( IsDirty || bIsMetaDirty )
            {
                if( request != null )
                {
                    DialogResult result = request.Request(string.Format("The project '{0}' has changed.  Would you like to save your changes?", strProjectFile), "Save Project", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if( result == DialogResult.No || result == DialogResult.Cancel )
                    {
                        return result;
                    }
                }

                // The absolute paths are kept so the finally block can put them back after the
                // relative forms have been written.
                string strDataABSPath = string.Copy(Parameters.HBRegData.DataFile);
                Parameters.HBRegData.DataFile = PathHelpers.ToRelativePath(strProjectFile, Parameters.HBRegData.DataFile);

                // Stays empty when there is no demographics file, so the restore below writes back
                // the same empty value.
                string strDemoABSPath = string.Empty;
                if( !string.IsNullOrEmpty(Parameters.DemographicData.DemographicsFile) ) 
                {
                    strDemoABSPath = string.Copy(Parameters.DemographicData.DemographicsFile);
                    Parameters.DemographicData.DemographicsFile = PathHelpers.ToRelativePath(strProjectFile, Parameters.DemographicData.DemographicsFile);
                }

                try
                {
                    XmlSerializer<HBRegProjectParams_v1_0_0>.WriteToFile(this.strProjectFile, Parameters, "HBRegProject");
                }
                finally
                {
                    // This restore runs before ClearDirty, and also when WriteToFile throws; then
                    // the dirty flags are not cleared.
                    Parameters.HBRegData.DataFile        = strDataABSPath;
                    Parameters.DemographicData.DemographicsFile = strDemoABSPath;
                }

                // Reached only after WriteToFile returns, so a failed write leaves both dirty
                // flags set.
                ClearDirty();
                bIsMetaDirty = false;
            }
            return DialogResult.OK;
        }

        /// <summary>
        /// Points the project at a new file and rebuilds the UtilityManager for that name and
        /// folder. SetDirty forces Save to write even without edits, unless InitializingUI blocks
        /// it. Save gets no request, so there is no prompt, and a false return means the file was
        /// written.
        /// </summary>
        public bool SaveAs( string strNewProjectFile )
        {
            strProjectFile = strNewProjectFile;   

            // For a project file "C:\p\study.hbreg" this passes "study" and "C:\p".
            oUtilMgr = new UtilityManager(
                            System.IO.Path.GetFileNameWithoutExtension(GetProjectFileName()),
                            System.IO.Path.GetDirectoryName(strProjectFile),
                            this.VariableInfo
                            );

            SetDirty();

            Save();

            return IsDirty;
        }

        #endregion

        #region ISupportDirtyEvents Members

        public event DirtyEventHandler DirtyChanged;

        public bool IsDirty
        {
            get
            {
                return bIsDirty;
            }
        }

        /// <summary>
        /// Raises DirtyChanged on every call, even when already dirty, and the argument is always
        /// Dirty because the flag was just set.
        /// </summary>
        public void SetDirty()
        {
            if( !InitializingUI )
            {
                bIsDirty = true;

                if( DirtyChanged != null )
                {
                    DirtyChanged(this, bIsDirty ? DirtyEventArgs.Dirty : DirtyEventArgs.NotDirty);
                }
            }
        }

        /// <summary>
        /// Always raises NotDirty and is not blocked by InitializingUI; it leaves bIsMetaDirty
        /// alone, which Save resets itself.
        /// </summary>
        public void ClearDirty()
        {
            bIsDirty = false;

            if( DirtyChanged != null )
            {
                DirtyChanged(this, bIsDirty ? DirtyEventArgs.Dirty : DirtyEventArgs.NotDirty);
            }
        }

        public bool GetDirtyStatus()
        {
            return IsDirty;
        }

        /// <summary>
        /// ConnectHooks attaches this to every parameter part. Only dirty notifications are
        /// forwarded, so a part reporting NotDirty never clears the project.
        /// </summary>
        private void Parameter_DirtyChanged(object sender, DirtyEventArgs e)
        {
            if( e.IsDirty )
            {
                SetDirty();
            }
        }

        #endregion

        #region IHBRegProject Members

        /// <summary>
        /// A changed value sets only bIsMetaDirty, so no DirtyChanged is raised and QueryErrors
        /// reports nothing, yet Save still writes the file.
        /// </summary>
        public string UILocation
        {
            // Make a special exception to MetaDirty for now.
            get
            {
                return Parameters.UILocation;
            }
            set
            {
                if( Parameters.UILocation != value )
                {
                    Parameters.UILocation = value;
                    bIsMetaDirty = true;
                }
            }
        }

        public IData DataInfo
        {
            get
            {
                return Parameters.HBRegData;
            }
        }

        public IDemographicData DemographicData
        {
            get
            {
                return Parameters.DemographicData;
            }
        }

        public IVariableInfo VariableInfo
        {
            get
            {
                return Parameters.VariableTable;
            }
        }

        /// <summary>
        /// Returns the same HBRegData object as DataInfo, which serves both interfaces.
        /// </summary>
        public ITaskListInfo TaskListInfo 
        {
            get
            {
                return Parameters.HBRegData;
            }
        }

        /// <summary>
        /// Marks the project dirty only when the value actually changes.
        /// </summary>
        public bool UseRespondentFilter
        {
            get
            {
                return Parameters.RespondentFilterList.Enabled;
            }
            set
            {
                if( Parameters.RespondentFilterList.Enabled != value )
                {
                    Parameters.RespondentFilterList.Enabled = value;
                    SetDirty();
                }
            }
        }

        public IRespondentFilterInfo RespondentFilterInfo
        {
            get
            {
                return Parameters.RespondentFilterList;
            }
        }

        public IModelManager ModelManager
        {
            get
            {
                return Parameters.ModelManager;
            }
        }

        /// <summary>
        /// Null until Create, OpenProject or SaveAs builds the manager.
        /// </summary>
        public BRASATEC.Analysis.HBReg.Utilities.IUtilityManager UtilityManager
        {
            get
            {
                return oUtilMgr;
            }
        }

        private bool                bIsMetaDirty = false;
        UtilityManager              oUtilMgr = null;

        #endregion

        #region ISupportErrorQueries Members

        /// <summary>
        /// Gathers messages from the data, demographics, variable table, respondent filter and
        /// model manager in that order, checking models against the variable table. The obj
        /// argument is not read. Unsaved edits add one more error, but a change only to UILocation
        /// does not.
        /// </summary>
        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            ErrorQueryList returnList = new ErrorQueryList();

            returnList.AddRange(Parameters.HBRegData.QueryErrors());
            returnList.AddRange(Parameters.DemographicData.QueryErrors());
            returnList.AddRange(Parameters.VariableTable.QueryErrors());
            returnList.AddRange(Parameters.RespondentFilterList.QueryErrors());
            returnList.AddRange(Parameters.ModelManager.QueryErrors(Parameters.VariableTable));

            if( IsDirty )
            {
                returnList.Add(ErrorQueryType.Error, "The project has not been saved.");
            }

            return returnList;
        }

        #endregion

        #region ICovariateInfoProvider Members

        /// <summary>
        /// The project itself supplies the covariate information.
        /// </summary>
        public ICovariateInfoProvider CovariateInfoProvider { get { return this; } }

        public bool IsCovariateDataAvailable
        {
            get
            {
                return DemographicData.IsDemographicDataAvailable;
            }
        }

        /// <summary>
        /// Null when no demographic data is available. Otherwise it throws if either list is empty
        /// or their lengths differ, and pairs labels with category counts by index. A negative
        /// count gives a continuous covariate; any other count gives a categorical one with that
        /// many categories, and every entry starts with Include false. Labels ["Age","Region"] with
        /// counts [-1,4] give Age continuous and Region categorical with 4.
        /// </summary>
        public IEnumerable<CovariateVariableInfo> Covariates
        {
            get
            {
                if( DemographicData.IsDemographicDataAvailable )
                {
                    // Each sequence is materialised once so the length checks and the loop see the
                    // same values.
                    string[] labels = DemographicData.DemographicLabels.ToArray();
                    int[] categories = DemographicData.DemographicCategories.ToArray();

                    if( labels.Length == 0 || categories.Length == 0 )
                    {
                        throw new Exception("Could not find any variables in the demographic file.  The file may be corrupt for formatted for another region.");
                    }

                    if( categories.Length != labels.Length )
                    {
                        throw new Exception("The number of variable labels does not match the number of variables in the categories list.");
                    }

                    if(labels.Length > 0)
                    {
                        CovariateVariableInfo[] covariates = new CovariateVariableInfo[labels.Length];

                        for( int i = 0; i < labels.Length; i++ )
                        {
                            covariates[i] = new CovariateVariableInfo();

                            covariates[i].Label = labels[i];
                            covariates[i].Include = false;
                            if( categories[i] < 0 )
                            {
                                // the number of categories is -1 for a continuous variable
                                covariates[i].Type = CovariateType.Continuous;
                            }
                            else
                            {
                                covariates[i].Type = CovariateType.Categorical;
                                covariates[i].NumCategories = categories[i];
                            }
                        }

                        return covariates;
                    }
                }
                return null;
            }
        }

        private event EventHandler eventCovariatesChanged = null;
        /// <summary>
        /// The add accessor skips a handler already in the invocation list, so one delegate is
        /// subscribed at most once; remove is the plain event removal.
        /// </summary>
        public event EventHandler CovariateDataChanged
        {
            add
            {
                if( eventCovariatesChanged == null || !eventCovariatesChanged.GetInvocationList().Contains(value) )
                {
                    eventCovariatesChanged += value;
                }
            }
            remove
            {
                eventCovariatesChanged -= value;
            }
        }

        #endregion

        /// <summary>
        /// Keeps the folder and name and swaps the extension, so "data\survey.csv" becomes
        /// "data\survey.hbreg".
        /// </summary>
        public static string CreateProjectFileName(string strDataFile)
        {
            return Path.ChangeExtension(strDataFile, HBRegProject.ProjectExtension);
        }

        /// <summary>
        /// Builds a project from a CSV import and names its file after the data file, but writes
        /// nothing until Save. The demographics file is set before the hooks are connected, so
        /// events it raises don't reach the project, which is already dirty from its initial state.
        /// </summary>
        public static IHBRegProject Create(string strDataFile, string strDemographicsFile, IStatus IStatus,
                                           IInterfaceRequest IRequest, IApplicationSettings IAppSettings)
        {
            HBRegProject project          = new HBRegProject();
            project.strProjectFile        = CreateProjectFileName(strDataFile);
            project.Parameters            = CSVImport.Import(strDataFile, IStatus, IRequest, IAppSettings);  
            project.DemographicData.SetDemographicFile(strDemographicsFile);

            project.oUtilMgr = new UtilityManager(
                                    Path.GetFileNameWithoutExtension(project.GetProjectFileName()),
                                    Path.GetDirectoryName(project.strProjectFile),
                                    project.VariableInfo
                                    );

            // Connected last, after all setup, so only changes made afterwards are forwarded to
            // the project's dirty state.
            ConnectProjectHooks(ref project, IAppSettings);

            return project;
        }

        /// <summary>
        /// Returns null only for a readable file that is not a project; unreadable or malformed
        /// files make Load throw.
        /// </summary>
        public static IHBRegProject OpenProject(string strProjectFile, IStatus IStatus, IInterfaceRequest IRequest, 
                                                IApplicationSettings IAppSettings)
        {
            HBRegProject project = new HBRegProject();
            // Load rethrows when the file cannot be read, so only a readable file that is not a
            // project gives this null return.
            if( !project.Load( strProjectFile, IRequest ) )
            {
                return null;
            }

            project.oUtilMgr = new UtilityManager(
                                    Path.GetFileNameWithoutExtension(project.GetProjectFileName()),
                                    Path.GetDirectoryName(project.strProjectFile),
                                    project.VariableInfo
                                    );

            ConnectProjectHooks(ref project, IAppSettings);  

            return project;
        }

        /// <summary>
        /// Connects the parameter parts to the application settings and to Parameter_DirtyChanged,
        /// passing no rollback manager.
        /// </summary>
        private static void ConnectProjectHooks(ref HBRegProject project, IApplicationSettings IAppSettings)  
        {
            if( project != null )
            {
                // Each call attaches the handler again, so connecting the same project twice would
                // forward every change twice.
                project.Parameters.ConnectHooks(IAppSettings, null, project.Parameter_DirtyChanged);
            }
        }
    }

    #region ParameterClasses

    /// <summary>
    /// The type that Load reads and Save writes; its public fields and properties make up the
    /// file's content.
    /// </summary>
    public class HBRegProjectParams_v1_0_0
    {
        public string Notes { get; set; }
        public string UILocation { get; set; }
        public HBRegData           HBRegData           = new HBRegData();
        public DemographicData     DemographicData     = new DemographicData();
        public VariableTable       VariableTable       = new VariableTable();
        public RespondentFilterInfo RespondentFilterList = new RespondentFilterInfo();
        public ModelManager        ModelManager        = new BRASATEC.Analysis.HBReg.Project.ModelManager();

        /// <summary>
        /// Assigns each part from oParams in turn rather than rebuilding it. Any handlers connected
        /// before the call stay on the replaced objects, which is why OpenProject connects hooks
        /// only after Load.
        /// </summary>
        public void CopyValues(HBRegProjectParams_v1_0_0 oParams)
        {
            Notes               = oParams.Notes;
            HBRegData           = oParams.HBRegData;
            DemographicData     = oParams.DemographicData;
            VariableTable       = oParams.VariableTable;
            RespondentFilterList = oParams.RespondentFilterList;
            ModelManager        = oParams.ModelManager;
            UILocation          = oParams.UILocation;

        }

        /// <summary>
        /// Gives the data and demographics parts the application settings and subscribes the same
        /// dirty handler to all five parts.
        /// </summary>
        public void ConnectHooks(IApplicationSettings IAppSettings, IRollbackManager IRollback, DirtyEventHandler delDirtyChanged)
        {
            HBRegData.ApplicationSettings         = IAppSettings;
            DemographicData.ApplicationSettings   = IAppSettings;

            this.HBRegData.DirtyChanged             += delDirtyChanged;
            this.DemographicData.DirtyChanged       += delDirtyChanged;
            this.VariableTable.DirtyChanged         += delDirtyChanged;
            this.RespondentFilterList.DirtyChanged  += delDirtyChanged;
            this.ModelManager.DirtyChanged          += delDirtyChanged;
        }
    }

    #endregion
}
