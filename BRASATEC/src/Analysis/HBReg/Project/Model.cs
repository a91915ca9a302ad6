/*
 * Holds the regression model for one dependent variable: an ordered list of independent-variable
 * specs, each pairing a variable index (-1 for an unfilled slot) with a coding method, plus
 * constraint and HB settings objects. Each change made through the index-based methods marks the
 * model dirty and raises ModelChanged. Dirty notifications from the constraints and settings feed
 * the same flag. VariableTypeChanged keeps codings in step when a variable's type changes
 * elsewhere. The model is persisted through the Xml properties, renders an HTML summary of itself,
 * and reports validation errors using the variable info passed to QueryErrors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Text;

using BRASATEC;
using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Application;
using BRASATEC.Data;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.HB;
using BRASATEC.Data.HBReg;

namespace BRASATEC.Analysis.HBReg.Project
{
    public class Model : IModel, IConstraintDataProvider, IBuildModelInfoProvider, ISupportDirtyEvents, ISupportErrorQueries
    {
        #region Subclasses

        /// <summary>
        /// Represents a specific independent variable with a coding method for use in the model.
        /// </summary>
        public class VariableSpec : IEqualityComparer<VariableSpec>
        {
            /// <summary>
            /// A new GUID string is made for each instance, so a lookup by ID finds one specific
            /// slot even when two slots share the same variable and coding.
            /// </summary>
            public string ID { get; set; }
            /// <summary>
            /// -1 marks an empty slot with no variable chosen; XmlVariableSpecs leaves such slots
            /// out.
            /// </summary>
            public int IndependentVariable { get; set; }
            public AttributeCodingMethod Coding { get; set; }

            /// <summary>
            /// XmlSerializer needs this parameterless constructor; it starts an empty,
            /// Allocation-coded slot with a fresh ID.
            /// </summary>
            public VariableSpec()
            {
                ID = Guid.NewGuid().ToString();
                IndependentVariable = -1;
                Coding = AttributeCodingMethod.Allocation;
            }
            public VariableSpec(int var, AttributeCodingMethod coding)
            {
                ID = Guid.NewGuid().ToString();
                IndependentVariable = var;
                Coding = coding;
            }

            /// <summary>
            /// Two specs are equal only when ID, variable and coding all match. Because each
            /// constructor issues a new GUID, specs built separately with the same variable and
            /// coding compare unequal.
            /// </summary>
            public bool Equals(VariableSpec x, VariableSpec y)
            {
                if (String.Compare(x.ID, y.ID) != 0) return false;
                if (x.IndependentVariable != y.IndependentVariable) return false;
                if (x.Coding != y.Coding) return false;
                return true;
            }
            public int GetHashCode(VariableSpec obj)
            {
                return obj.GetHashCode();
            }
        }

        #endregion

        #region Xml serialization

        [XmlElement("VariableSpec")]
        public VariableSpec[] XmlVariableSpecs
        {
            // Slots still at -1 are filtered out, so saving and reloading a model drops any
            // unfilled rows.
            get { return lstVariables.Where(v => v.IndependentVariable != -1).ToArray(); }
            set
            {
                // Replaces the whole list; a null array leaves the model with no specs.
                lstVariables.Clear();
                if (value != null)
                {
                    lstVariables.AddRange(value);
                }
            }
        }

        [XmlElement("Constraints")]
        public ConstraintInfo XmlConstraints
        {
            get { return oConstraintList; }
            set
            {
                // A missing Constraints element becomes an empty ConstraintInfo, so this setter
                // never leaves oConstraintList null.
                if (value != null)
                    oConstraintList = value;
                else
                    oConstraintList = new ConstraintInfo();

                // The replacement object needs its own forwarding handler, because the one
                // attached in the constructor stays on the discarded instance. Only transitions to
                // dirty are forwarded, so clearing the constraints does not clear the model.
                oConstraintList.DirtyChanged += (sender, e) =>
                    {
                        if (e.IsDirty)
                            this.SetDirty();
                    };
            }
        }

        public HBProjectSettings Settings
        {
            get { return oSettings; }
            set
            {
                oSettings = value;
                // As with the constraints, the new settings object gets a handler that forwards
                // only dirty transitions into this model.
                oSettings.DirtyChanged += (sender, e) =>
                    {
                        if (e.IsDirty)
                            this.SetDirty();
                    };
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// Order matters here: the indexes used by the Get, Set, Swap and Remove methods, and the
        /// row order of the HTML report, follow this list.
        /// </summary>
        private List<VariableSpec> lstVariables = new List<VariableSpec>();
        private ConstraintInfo oConstraintList = new ConstraintInfo();
        private HBProjectSettings oSettings = new HBProjectSettings();
        
        #endregion

        #region Events

        public event EventHandler ModelChanged
        {
            // A handler is added only if that delegate is not already subscribed, so subscribing
            // the same handler twice still gives one call per change. Removal has no such check.
            add { if (eventModelChanged == null || eventModelChanged.GetInvocationList().Contains(value) == false) eventModelChanged += value; }
            remove { eventModelChanged -= value; }
        }
        private event EventHandler eventModelChanged;

        #endregion
        
        /// <summary>
        /// Attaches dirty forwarding to the default constraint and settings objects. If the Xml
        /// setters later replace them, those setters attach handlers to the new ones.
        /// </summary>
        public Model()
        {
            oConstraintList.DirtyChanged += (sender, e) =>
                {
                    if (e.IsDirty)
                        this.SetDirty();
                };
            oSettings.DirtyChanged += (sender, e) =>
                {
                    if (e.IsDirty)
                        this.SetDirty();
                };
        }

        /// <summary>
        /// ModelManager uses this index as the dictionary key when models are loaded.
        /// </summary>
        public int DependentVariable { get; set; }
        public bool IncludeConstant { get { return oSettings.IncludeConstant; } }
        public int VariableSpecCount { get { return lstVariables.Count; } }

        /// <summary>
        /// Appends iNumToAdd empty slots and calls SetDirty and raises ModelChanged once per slot.
        /// For a zero or negative count nothing is added and the current flag is returned
        /// unchanged. The result is IsDirty, not whether a slot was added.
        /// </summary>
        public bool AddVariableSpec(int iNumToAdd)
        {
            for (int i = 0; i < iNumToAdd; ++i)
            {
                lstVariables.Add(new VariableSpec(-1, AttributeCodingMethod.Allocation));
                this.SetDirty();
                if (eventModelChanged != null) eventModelChanged(this, EventArgs.Empty);
            }
            return IsDirty;
        }
        /// <summary>
        /// Unlike the count overload, this appends a filled spec. It does not check whether the
        /// same variable is already in the list.
        /// </summary>
        public bool AddVariableSpec(int iIndependentVariable, AttributeCodingMethod enumCoding)
        {
            lstVariables.Add(new VariableSpec(iIndependentVariable, enumCoding));
            this.SetDirty();
            if (eventModelChanged != null) eventModelChanged(this, EventArgs.Empty);
            return IsDirty;
        }
        public bool RemoveVariableSpec(int idx)
        {
            // An out-of-range index throws ArgumentException, as it does in every index-based
            // accessor below.
            if (idx < 0 || idx >= lstVariables.Count) throw new ArgumentException();
            lstVariables.RemoveAt(idx);
            this.SetDirty();
            if (eventModelChanged != null) eventModelChanged(this, EventArgs.Empty);
            return IsDirty;
        }
        public bool RemoveEmptyVariableSpecs()
        {
            // The model is marked dirty and ModelChanged is raised even when no empty slot
            // existed.
            lstVariables.RemoveAll(v => v.IndependentVariable == -1);
            this.SetDirty();
            if (eventModelChanged != null) eventModelChanged(this, EventArgs.Empty);
            return IsDirty;
        }

        /// <summary>
        /// Equal indexes are accepted; the swap then changes nothing but still marks the model
        /// dirty.
        /// </summary>
        public bool SwapVariableSpec(int a, int b)
        {
            if (a < 0 || a >= lstVariables.Count) throw new ArgumentException();
            if (b < 0 || b >= lstVariables.Count) throw new ArgumentException();
            VariableSpec t = lstVariables[a];
            lstVariables[a] = lstVariables[b];
            lstVariables[b] = t;
            this.SetDirty();
            if (eventModelChanged != null) eventModelChanged(this, EventArgs.Empty);
            return IsDirty;
        }

        public void GetVariableSpec(int idx, ref int iIndependentVariable, ref AttributeCodingMethod enumCoding)
        {
            if (idx < 0 || idx >= lstVariables.Count) throw new ArgumentException();
            iIndependentVariable = lstVariables[idx].IndependentVariable;
            enumCoding = lstVariables[idx].Coding;
        }
        public int GetVariableSpecVariable(int idx)
        {
            if (idx < 0 || idx >= lstVariables.Count) throw new ArgumentException();
            return lstVariables[idx].IndependentVariable;
        }
        public AttributeCodingMethod GetVariableSpecCoding(int idx)
        {
            if (idx < 0 || idx >= lstVariables.Count) throw new ArgumentException();
            return lstVariables[idx].Coding;
        }
        /// <summary>
        /// Each field is compared on its own, and only a real change marks dirty. If both variable
        /// and coding change, ModelChanged fires twice. Example: setting slot (4, Allocation) to
        /// (4, Allocation) raises nothing, while setting it to (5, PriceContinuous) raises two
        /// events.
        /// </summary>
        public bool SetVariableSpec(int idx, int iIndependentVariable, AttributeCodingMethod enumCoding)
        {
            if (idx < 0 || idx >= lstVariables.Count) throw new ArgumentException();
            if (iIndependentVariable != lstVariables[idx].IndependentVariable)
            {
                lstVariables[idx].IndependentVariable = iIndependentVariable;
                this.SetDirty();
                if (eventModelChanged != null) eventModelChanged(this, EventArgs.Empty);
            }
            if (enumCoding != lstVariables[idx].Coding)
            {
                lstVariables[idx].Coding = enumCoding;
                this.SetDirty();
                if (eventModelChanged != null) eventModelChanged(this, EventArgs.Empty);
            }
            return IsDirty;
        }
        public bool SetVariableSpecVariable(int idx, int iIndependentVariable)
        {
            if (idx < 0 || idx >= lstVariables.Count) throw new ArgumentException();
            if (iIndependentVariable != lstVariables[idx].IndependentVariable)
            {
                lstVariables[idx].IndependentVariable = iIndependentVariable;
                this.SetDirty();
                if (eventModelChanged != null) eventModelChanged(this, EventArgs.Empty);
            }
            return IsDirty;
        }
        public bool SetVariableSpecCoding(int idx, AttributeCodingMethod enumCoding)
        {
            if (idx < 0 || idx >= lstVariables.Count) throw new ArgumentException();
            if (enumCoding != lstVariables[idx].Coding)
            {
                lstVariables[idx].Coding = enumCoding;
                this.SetDirty();
                if (eventModelChanged != null) eventModelChanged(this, EventArgs.Empty);
            }
            return IsDirty;
        }

        #region IConstraintInfo methods

        /// <summary>
        /// Exposes the same constraint object that the XML property persists, so edits made through
        /// this interface are saved with the model.
        /// </summary>
        public IConstraintInfo ConstraintInfo { get { return oConstraintList; } }
        
        #endregion

        #region IModel

        [XmlIgnore]
        IHBProjectSettings IModel.Settings { get { return oSettings; } }

        string IModel.SerializeModel()
        {
            // Serialization goes through the Xml properties, so empty slots are omitted and
            // IsDirty, marked XmlIgnore, is not written.
            return XmlSerializer<Model>.WriteToString(this, "");
        }

        // By unique ID tag, should be deprecated.
        public void GetVariableSpec(string id, ref int iIndependentVariable, ref AttributeCodingMethod enumCoding)
        {
            // Returns the first spec whose ID matches.
            var match = lstVariables.Where((s) => { return s.ID == id; });
            // When no spec has the ID, this throws a plain Exception rather than
            // ArgumentException.
            if (match.Count() == 0) throw new Exception("Could not find variable specification.");
            VariableSpec varSpec = match.First();
            iIndependentVariable = varSpec.IndependentVariable;
            enumCoding = varSpec.Coding;
        }
        public string GetVariableSpecID(int idx)
        {
            if (idx < 0 || idx >= lstVariables.Count) throw new ArgumentException();
            return lstVariables[idx].ID;
        }
        public AttributeCodingMethod GetVariableSpecCoding(string id)
        {
            var match = lstVariables.Where((s) => { return s.ID == id; });
            if (match.Count() == 0) throw new Exception("Could not find variable specification.");
            return match.Select(s => s.Coding).First();
        }
        public bool ContainsVariableSpec(string id)
        {
            // Returns false, without throwing, when no spec has that ID.
            return lstVariables.Where((s) => { return s.ID == id; }).Count() > 0;
        }

        /// <summary>
        /// Mirrors IncludeConstant, which reads the current settings object.
        /// </summary>
        public bool IsConstantAvailable { get { return IncludeConstant; } }

        #endregion

        #region ISupportDirtyEvents Members

        public event DirtyEventHandler DirtyChanged;

        private bool bIsDirty = false;
        [XmlIgnore]
        public bool IsDirty { get { return bIsDirty;} }
        /// <summary>
        /// Raises DirtyChanged with Dirty on every call, even when the flag was already set, so
        /// listeners may see repeated notifications.
        /// </summary>
        public void SetDirty()
        {
            bIsDirty = true;
            if (DirtyChanged != null)
                DirtyChanged(this, (bIsDirty ? DirtyEventArgs.Dirty : DirtyEventArgs.NotDirty));
        }
        /// <summary>
        /// Resets only this model's flag and raises NotDirty; the constraint and settings objects
        /// are not touched.
        /// </summary>
        public void ClearDirty()
        {
            bIsDirty = false;
            if (DirtyChanged != null)
                DirtyChanged(this, (bIsDirty ? DirtyEventArgs.Dirty : DirtyEventArgs.NotDirty));
        }

        #endregion

        /// <summary>
        /// Handles the variable info's VariableTypeChanged event, which ModelManager attaches, and
        /// adjusts every spec that uses iVariable; other type values change nothing. Example: with
        /// specs [(3, PriceContinuous), (5, Allocation), (3, Allocation)], the call (3, Attribute)
        /// resets the first spec to Allocation, while (3, PriceVariable) makes both slots for
        /// variable 3 PriceContinuous.
        /// </summary>
        public void VariableTypeChanged(int iVariable, VariableType enumType)
        {
            bool bChanged = false;

            switch (enumType)
            {
                case VariableType.IgnoredAttribute:
                    // Remove/Delete the variable spec
                    for (int i = lstVariables.Count - 1; i >= 0 ; --i)
                    {
                        // The loop walks backward so that removing an entry, which shifts the
                        // later ones down, does not skip a match. Each removal already raises its
                        // own dirty and ModelChanged events.
                        if (lstVariables[i].IndependentVariable == iVariable)
                        {
                            this.RemoveVariableSpec(i);
                            bChanged = true;
                        }
                    }
                    break;
                case VariableType.Attribute:
                    for (int i = 0; i < lstVariables.Count; ++i)
                    {
                        // For an attribute, a spec coded PriceContinuous is reset to
                        // Allocation.
                        if (lstVariables[i].IndependentVariable == iVariable && lstVariables[i].Coding == AttributeCodingMethod.PriceContinuous)
                        {
                            lstVariables[i].Coding = AttributeCodingMethod.Allocation;
                            bChanged = true;
                        }
                    }
                    break;
                case VariableType.PriceVariable:
                    for (int i = 0; i < lstVariables.Count; ++i)
                    {
                        // For a price variable, any spec not already coded PriceContinuous is given
                        // that coding.
                        if (lstVariables[i].IndependentVariable == iVariable && lstVariables[i].Coding != AttributeCodingMethod.PriceContinuous)
                        {
                            lstVariables[i].Coding = AttributeCodingMethod.PriceContinuous;
                            bChanged = true;
                        }
                    }
                    break;
            }

            // These are raised once after the switch, however many specs changed. For removals
            // they come in addition to the per-removal events.
            if (bChanged)
            {
                this.SetDirty();
                if (eventModelChanged != null) eventModelChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the summary as an HTML string. With bIncludeHeader false it returns a fragment
        /// without the html, head, style or body tags, ready to embed in a larger page. varinfo is
        /// dereferenced for labels, so a null value throws.
        /// </summary>
        public string HtmlReport(bool bIncludeHeader, string strProject, string strArchive, string strGenerator, DateTime dtCreated, IVariableInfo varinfo)
        {
            StringBuilder sb = new StringBuilder();
            if (bIncludeHeader)
            {
                sb.AppendLine("<html>");
                sb.AppendLine("<head>");
                sb.AppendLine("<style type=\"text/css\">");
                sb.AppendLine("   body {font-family:arial; font-size:10pt;}");
                sb.AppendLine("   h1 {font-size:14pt; margin-bottom:3px;}");
                sb.AppendLine("   p.subtitle {margin-left:10px; margin-top:0px;}");
                sb.AppendLine("   table {margin-left:10px; margin-top:0px;border-collapse: collapse;}");
                sb.AppendLine("   th,td {font-size:10pt;vertical-align:text-top;padding:3px;}");
                sb.AppendLine("   table,th,td {border: 1px solid black;}");
                sb.AppendLine("</style>");
                sb.AppendLine("</head>");
                sb.AppendLine("<body>");
            }
            sb.AppendLine("<h1>{0}</h1>", strArchive);
            // The "f" format is the culture-dependent full date with short time.
            sb.AppendLine("<p class=\"subtitle\">Created {0}</p>", dtCreated.ToString("f"));
            sb.AppendLine("<h1>Dependent Variable: {0}</h1>", varinfo.GetVariableLabel(DependentVariable));
            string[] astr = varinfo.GetVariableCategoryLabels(DependentVariable).ToArray();

            sb.AppendLine("<h1>Independent Variables</h1>");
            sb.AppendLine("<table><tr><th>Independent Variable</th><th>Coding</th></tr>");
            // The constant row comes first, with its coding shown as N/A; the specs follow in list
            // order.
            if (IncludeConstant)
                sb.AppendLine("<tr><td>Constant</td><td>N/A</td></tr>");
            // Every spec is listed, including slots at -1, whose label is whatever varinfo returns
            // for that index.
            foreach (VariableSpec vs in lstVariables)
            {
                sb.Append("<tr>");
                sb.AppendFormat("<td>{0}</td>", varinfo.GetVariableLabel(vs.IndependentVariable));
                sb.AppendFormat("<td>{0}</td>", vs.Coding.ToDescription());
                sb.AppendLine("</tr>");
            }
            sb.AppendLine("</table>");

            sb.AppendLine("<h1>General Settings</h1>");
            // The Constraints heading and its lines appear only when constraints are enabled, with
            // one line per constraint as Constraint.ToString formats it for this model.
            if (this.ConstraintInfo.Enabled)
            {
                sb.AppendLine("<h1>Constraints</h1>");
                sb.AppendLine("<p class=\"subtitle\">");
                foreach (Constraint c in oConstraintList.Constraints)
                    sb.AppendLine("{0}<br>", c.ToString(varinfo, this));
                sb.AppendLine("</p>");
            }
            sb.AppendLine("<p class=\"subtitle\">");
            sb.AppendLine("Number of iterations before using results: {0}<br>", Settings.BurnInIterations);
            sb.AppendLine("Number of draws to be used for each respondent: {0}<br>", Settings.SavedDrawCount);
            sb.AppendLine("Skip factor for saving random draws: {0}<br>", Settings.SkipDraws);
            sb.AppendLine("Skip factor for printing in log file: {0}<br>", Settings.SkipLog);
            sb.AppendLine("</p>");
            sb.AppendLine("<p class=\"subtitle\">");
            sb.AppendLine("Prior degrees of freedom: {0}<br>", Settings.PriorDegreesOfFreedom);
            // Formatting with F10 and then trimming removes trailing zeros and a bare decimal
            // point. For example, 0.25 becomes 0.2500000000 and then 0.25, and 2 becomes
            // 2.0000000000, then 2., then 2. Values are rounded to ten decimals.
            sb.AppendLine("Prior variance: {0}<br>", Settings.PriorVariance.ToString("F10").TrimEnd('0').TrimEnd('.'));
            sb.AppendLine("Target acceptance: {0}<br>", Settings.TargetAcceptance.ToString("F10").TrimEnd('0').TrimEnd('.'));
            sb.AppendLine("Starting seed (0 = use random): {0}<br>", Settings.RandomSeed);
            sb.AppendLine("</p>");
            sb.AppendLine("<p class=\"subtitle\">");
            // Only covariates marked Include are listed. Any other alpha matrix type, including a
            // custom prior, is reported as having no covariates.
            if (Settings.AlphaMatrixInfo.Type == AlphaMatrixType.CovariateFile)
            {
                sb.AppendLine("Using alpha matrix with the following covariates:<br>");
                foreach (CovariateVariableInfo covar in Settings.AlphaMatrixInfo.CovariateInfo)
                {
                    if (covar.Include)
                        sb.AppendLine("&nbsp;&nbsp;{0} [{1}]<br>", covar.Label, covar.Type);
                }
            }
            else
            {
                sb.AppendLine("Using alpha matrix with no covariates");
            }
            sb.AppendLine("</p>");
            if (bIncludeHeader)
            {
                sb.AppendLine("</body>");
                sb.AppendLine("</html>");
            }
            return sb.ToString();
        }

        #region ISupportErrorQueries Members

        /// <summary>
        /// The checks run only when at least one spec exists; an empty model returns no errors
        /// here, and ModelManager reports that case itself. obj, cast to IVariableInfo, supplies
        /// the dependent-variable label used in every message.
        /// </summary>
        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            ErrorQueryList lstErrors = new ErrorQueryList();

            if (this.VariableSpecCount > 0)
            {
                IVariableInfo varinfo = obj as IVariableInfo;
                bool bVariableSpecified = false;
                // This loop has an empty body. Its increment clause ORs in whether slot i has a
                // variable, and its condition stops at the first slot that does. Example:
                // variables [-1, 7, -1] leave the flag true after two steps.
                for (int i = 0; i < this.VariableSpecCount && bVariableSpecified == false; bVariableSpecified |= (this.GetVariableSpecVariable(i) != -1), ++i) ;
                if (bVariableSpecified == false)
                {
                    // In this branch every slot is -1, so the test reduces to count != 1: a lone
                    // empty slot gives no message here, while two empty slots do.
                    if (VariableSpecCount != 1 || GetVariableSpecVariable(0) != -1)
                        lstErrors.Add(String.Format("The model for '{0}' does not have an independent variable chosen.", varinfo.GetVariableLabel(DependentVariable)));
                }
                bool bVariableSpecIgnoredOnly = true;
                // This loop uses the same pattern with AND. The flag stays true only if every
                // spec's coding is IgnoredAttribute, and the loop stops at the first spec that is
                // not.
                for (int i = 0; i < this.VariableSpecCount && bVariableSpecIgnoredOnly; bVariableSpecIgnoredOnly &= (this.GetVariableSpecCoding(i) == AttributeCodingMethod.IgnoredAttribute), ++i) ;
                if (bVariableSpecIgnoredOnly)
                {
                    lstErrors.Add(String.Format("The model for '{0}' has all independent variables set to excluded.", varinfo.GetVariableLabel(DependentVariable)));
                }

                // HB Settings errors
                lstErrors.AddRange(oSettings.QueryErrors(varinfo.GetVariableLabel(this.DependentVariable)));
                if (oSettings.UsePriorCovarianceMatrix)
                {
                    // The required size is the number of labels Build.CreateVariableLabelList
                    // produces for this model. A null matrix counts as 0 rows, and only the row
                    // count is compared.
                    int iCount = Build.Build.CreateVariableLabelList(varinfo, this).Count();
                    double[,] priorCovariance = oSettings.PriorCovarianceMatrixInfo.GetPriorCovarianceMatrix();
                    if (priorCovariance == null || priorCovariance.RowCount() != iCount)
                    {
                        lstErrors.Add(String.Format("The prior covariance matrix requires {0} rows and columns, but currently has {1}.",
                            iCount, (priorCovariance == null) ? 0 : priorCovariance.RowCount()));
                    }
                }
                // A custom prior needs a means vector of that length and a variance matrix with
                // that many rows; each mismatch adds its own message.
                if (oSettings.AlphaMatrixInfo.Type == AlphaMatrixType.CustomPriorMatrix)
                {
                    int iCount = Build.Build.CreateVariableLabelList(varinfo, this).Count();
                    double[] priorAlphaMeans = oSettings.AlphaMatrixInfo.CustomPriorAlphaMeans;
                    if (priorAlphaMeans == null || priorAlphaMeans.Length != iCount)
                    {
                        lstErrors.Add(String.Format("The prior alpha means vector requires have {0} values, but currently has {1}.",
                            iCount, (priorAlphaMeans == null) ? 0 : priorAlphaMeans.Length));
                    }
                    double[,] priorAlphaMatrix = oSettings.AlphaMatrixInfo.CustomPriorAlphaVariances;
                    if (priorAlphaMatrix == null || priorAlphaMatrix.RowCount() != iCount)
                    {
                        lstErrors.Add(String.Format("The prior alpha variances matrix requires {0} rows and columns, but currently has {1}.",
                            iCount, (priorAlphaMatrix == null) ? 0 : priorAlphaMatrix.RowCount()));
                    }
                }
            }

            return lstErrors;
        }

        #endregion
    }
}
