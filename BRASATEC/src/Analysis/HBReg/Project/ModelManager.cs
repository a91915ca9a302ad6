/*
 * Keeps one Model per dependent variable index, keyed by Model.DependentVariable, and persists
 * them as a Models array. Editable fetches through GetModel create models on demand and wire each
 * model's dirty events, and the variable info's type-change event, into the manager. Read-only
 * fetches return a detached copy made by an XML round trip. A dirty transition from any model sets
 * the manager's own flag. QueryErrors and IsModelValid collect validation messages for each model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Application;
using BRASATEC.Data;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.HBReg;

namespace BRASATEC.Analysis.HBReg.Project
{
    public class ModelManager : IModelManager, ISupportDirtyEvents, ISupportErrorQueries
    {
        [XmlArray(ElementName = "Models")]
        public Model[] XmlModels
        {
            get { return dicModels.Values.ToArray(); }
            set
            {
                dicModels.Clear();
                if (value != null)
                {
                    foreach (Model m in value)
                    {
                        // Loaded models get the forwarding handler here. Dictionary.Add throws if
                        // two models share a DependentVariable.
                        m.DirtyChanged += Model_DirtyChanged;
                        dicModels.Add(m.DependentVariable, m);
                    }
                }
            }
        }

        private Dictionary<int, Model> dicModels = new Dictionary<int, Model>();

        public bool IsModelValid(int iVariable, IVariableInfo varinfo, ref string[] astrErrors)
        {
            // A missing or empty model gets this fixed message, and the model's own checks are not
            // run.
            if (dicModels.ContainsKey(iVariable) == false || dicModels[iVariable].VariableSpecCount == 0)
            {
                astrErrors = new string[] { "No independent variables have been specified in the model for this dependent variable.  Please specify a model on the Specify Models tab." };
                return false;
            }

            // The model counts as valid only when its QueryErrors returns nothing; the messages
            // are returned through astrErrors either way.
            ErrorQueryList lstErrors = new ErrorQueryList(dicModels[iVariable].QueryErrors(varinfo));
            astrErrors = lstErrors.Select(e => e.Text).ToArray();
            return lstErrors.Count == 0;
        }

        public IModel GetModel(int iVariable, IVariableInfo varinfo, bool bReadOnly)
        {
            if (bReadOnly == false)
            {
                Model m = null;
                // Creating a model marks the manager dirty before anything in it has been edited.
                if (dicModels.ContainsKey(iVariable) == false)
                {
                    m = new Model();
                    m.DependentVariable = iVariable;
                    dicModels[iVariable] = m;
                    this.SetDirty();
                }
                m = dicModels[iVariable];
                // Each handler is removed before it is added, so repeated editable fetches leave
                // one subscription on the model, its settings and varinfo.
                m.DirtyChanged -= Model_DirtyChanged;
                m.DirtyChanged += Model_DirtyChanged;
                m.Settings.DirtyChanged -= Model_DirtyChanged;
                m.Settings.DirtyChanged += Model_DirtyChanged;
                // Hook up to changes in attribute/variable type
                varinfo.VariableTypeChanged -= m.VariableTypeChanged;
                varinfo.VariableTypeChanged += m.VariableTypeChanged;

                return m;
            }
            else
            {
                if (dicModels.ContainsKey(iVariable) == false)
                    throw new Exception("The model could not be found.");
                // The copy is made by serializing and reading back, so edits to it do not reach
                // the stored model, no handlers are attached to it, and its empty slots are
                // dropped.
                return XmlSerializer<Model>.ReadFromString(XmlSerializer<Model>.WriteToString(dicModels[iVariable], ""), "");
            }
        }

        private void Model_DirtyChanged(object sender, DirtyEventArgs e)
        {
            // Only dirty transitions propagate, so a model that clears its flag leaves the manager
            // dirty.
            if (e.IsDirty) this.SetDirty();
        }

        #region ISupportDirtyEvents Members

        public event DirtyEventHandler DirtyChanged;

        private bool bIsDirty = false;
        [XmlIgnore]
        public bool IsDirty { get { return bIsDirty; } }
        /// <summary>
        /// Raises Dirty on every call, even when already dirty, just as Model.SetDirty does.
        /// </summary>
        public void SetDirty()
        {
            bIsDirty = true;
            if (DirtyChanged != null)
                DirtyChanged(this, (bIsDirty ? DirtyEventArgs.Dirty : DirtyEventArgs.NotDirty));
        }
        public void ClearDirty()
        {
            bIsDirty = false;
            if (DirtyChanged != null)
                DirtyChanged(this, (bIsDirty ? DirtyEventArgs.Dirty : DirtyEventArgs.NotDirty));
        }

        #endregion

        #region ISupportErrorQueries Members

        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            // obj supplies the labels for every message.
            IVariableInfo varinfo = obj as IVariableInfo;
            ErrorQueryList lstErrors = new ErrorQueryList();

            foreach (int iVariable in dicModels.Keys)
            {
                // A model with no specs, or with a single empty slot, gets one message and skips
                // its own checks, including the settings errors. This covers the lone-empty-slot
                // case that Model.QueryErrors leaves silent.
                if (dicModels[iVariable].VariableSpecCount == 0 ||
                    (dicModels[iVariable].VariableSpecCount == 1 && dicModels[iVariable].GetVariableSpecVariable(0) == -1))
                {
                    lstErrors.Add(String.Format("The model for '{0}' does not have an independent variable chosen.", varinfo.GetVariableLabel(iVariable)));
                    continue;
                }

                lstErrors.AddRange(dicModels[iVariable].QueryErrors(varinfo));
            }

            return lstErrors;
        }
        
        #endregion
    }
}
