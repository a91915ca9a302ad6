/*
 * Tests the respondent builder against small CSV projects. A model is set up on dependent column 1
 * and category values are set for A. Build is then opened from the project's data, demographics,
 * task list, filter and alpha settings. Each test reads respondents one at a time, or calls
 * Build's static helpers, and checks the coded rows, labels, groups, constraint pairs, size
 * estimate or error message. NewModel must run before Open, since Open reads the model's specs and
 * A's category values, and OpenRefusesBadCategoryValuesAndUnknownFilterVariables expects Open
 * itself to throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Analysis.HBReg.Project;
using BRASATEC.Data;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.HB;
using BRASATEC.Data.HBReg;
using Xunit;

namespace BRASATEC.Tests
{
    public class BuildTests
    {
        /// <summary>
        /// Header, then six rows. Respondent 1 has three tasks with A = 1, 2, 3. Respondent 2 has
        /// three tasks: the first is missing A and the third is missing X. Y runs from 5 to 10, so
        /// the last column of each expected row shows which task it came from.
        /// </summary>
        private static readonly string[] Data = { "ID,Y,A,X", "1,5,1,0.5", "1,6,2,1.5", "1,7,3,2", "2,8,,1", "2,9,2,1", "2,10,2," };

        /// <summary>
        /// The model of dependent variable Y (column 1), with the specs given as (column, coding) pairs and A's values 1, 2, 6.
        /// </summary>
        private static Model NewModel(HBRegProject p, params object[] specs)
        {
            // GetModel with false gives the editable model and creates it if needed. Specs are
            // read in (column, coding) pairs, so specs must have an even length.
            Model m = (Model)p.ModelManager.GetModel(1, p.VariableInfo, false);
            for (int i = 0; i < specs.Length; i += 2)
            {
                m.AddVariableSpec((int)specs[i], (AttributeCodingMethod)specs[i + 1]);
            }
            // Variables[2] is column A. The expected Linear cells below equal the value minus 3,
            // the mean of 1, 2 and 6: A = 1 gives −2 and A = 3 gives 6 − 3 = 3.
            SetValues(p, 1, 2, 6);
            return m;
        }

        private static void SetValues(HBRegProject p, params double[] values)
        {
            for (int k = 0; k < values.Length; k++)
            {
                // The k-th value goes to the k-th category of A, so A = 1 gets values[0].
                p.Parameters.VariableTable.Variables[2].Categories[k].Value = values[k];
            }
        }

        private static Build Open(HBRegProject p, Model m)
        {
            return Build.Open(p.DataInfo, p.DemographicData, p.TaskListInfo, p.RespondentFilterInfo, m.Settings.AlphaMatrixInfo, p.VariableInfo, m, null);
        }

        private static List<BuildRespondent> BuildAll(HBRegProject p, Model m)
        {
            var lst = new List<BuildRespondent>();
            using (Build b = Open(p, m))
            {
                // GetNextRespondent returns null once no respondents remain; the using block
                // disposes the Build even when a respondent throws.
                for (BuildRespondent r; (r = b.GetNextRespondent()) != null;) lst.Add(r);
            }
            return lst;
        }

        private static void AssertRows(double[,] actual, params double[][] expected)
        {
            // Dimensions are checked first, taking the width from expected[0], so expected must
            // hold at least one row. Values are compared to 12 decimal places because of the
            // logarithms.
            Assert.Equal(expected.Length, actual.GetLength(0));
            Assert.Equal(expected[0].Length, actual.GetLength(1));
            for (int i = 0; i < expected.Length; i++)
                for (int j = 0; j < expected[i].Length; j++) Assert.Equal(expected[i][j], actual[i, j], 12);
        }

        private static void UseCovariates(HBRegProject p, Model m)
        {
            m.Settings.XmlAlphaMatrix.Type = AlphaMatrixType.Covariates;
            // Select is lazy, so the Include = true side effect only happens because ToArray
            // enumerates every covariate.
            m.Settings.XmlAlphaMatrix.Covariates = p.Covariates.Select(c => { c.Include = true; return c; }).ToArray();
        }

        [Fact]
        public void GetNextRespondentCodesEachIncludedTaskByTheModel()
        {
            HBRegProject p = TestProject.Create(Data);
            // The five specs give six coded columns before Y: Constant, A_2 and A_3 part-worths, A
            // linear, A log-linear, and a single X column, even though X has both a Covariate and
            // a Metric spec.
            Model m = NewModel(p, 2, AttributeCodingMethod.PartWorth, 2, AttributeCodingMethod.Linear, 2, AttributeCodingMethod.LogLinear,
                3, AttributeCodingMethod.Covariate, 3, AttributeCodingMethod.Metric);
            // Excluding task index 1 drops each respondent's second row. Respondent 1 keeps Y 5
            // and 7, and respondent 2 keeps Y 8 and 10.
            p.Parameters.HBRegData.TaskInfoList[1].Include = false;
            // This is the mean of log 1, log 2 and log 6. The expected log-linear cells are
            // log(value) minus this mean; for example, A = 3 (value 6) gives log 6 − log(12)/3.
            double dLogMean = Math.Log(12) / 3;
            string strID = null;
            double[,] aad = null;

            using (Build b = Open(p, m))
            {
                Assert.Equal(BuildRespondentResponse.OK, b.GetNextRespondent(ref strID, ref aad));
                Assert.Equal("1", strID);
                // A = 1 is coded 0, 0 in the part-worth columns and A = 3 is coded 0, 1.
                AssertRows(aad, new[] { 1, 0, 0, -2, -dLogMean, 0.5, 5 }, new[] { 1, 0, 1, 3, Math.Log(6) - dLogMean, 2, 7 });
                Assert.Equal(BuildRespondentResponse.OK, b.GetNextRespondent(ref strID, ref aad));
                Assert.Equal("2", strID);
                // A missing A (first task) codes to zero in every A column, and a missing X (third
                // task) codes to zero in the X column. A = 2 gives linear 2 − 3 = −1.
                AssertRows(aad, new double[] { 1, 0, 0, 0, 0, 1, 8 }, new[] { 1, 1, 0, -1, Math.Log(2) - dLogMean, 0, 10 });
                Assert.Equal(BuildRespondentResponse.NoneLeft, b.GetNextRespondent(ref strID, ref aad));
            }
        }

        [Fact]
        public void FilterAndCovariatesComeFromTheDemographics()
        {
            // Three respondents of three tasks each, with a demographics file. The filter on
            // demographic variable 1 with value 1 lets only respondent 2 through.
            HBRegProject p = TestProject.Create(TestProject.DataLines(3, 3), TestProject.DemographicLines(3));
            Model m = NewModel(p, 2, AttributeCodingMethod.PartWorth);
            p.Parameters.RespondentFilterList.Filters.Add(new RespondentFilterInfo.RespondentFilter { Variable = 1, Values = new double[] { 1 } });
            p.UseRespondentFilter = true;
            UseCovariates(p, m);
            var response = BuildRespondentResponse.OK;

            using (Build b = Open(p, m))
            {
                // A rejected respondent still comes back as an object, with X left null. The ref
                // response is overwritten on each call.
                BuildRespondent r = b.GetNextRespondent(ref response);
                Assert.Equal(BuildRespondentResponse.RejectedByRespFilter, response);
                Assert.Null(r.X);
                r = b.GetNextRespondent(ref response);
                Assert.Equal(BuildRespondentResponse.OK, response);
                Assert.Equal("2", r.ID);
                Assert.Equal(new[] { 1, 1, 22.5 }, r.Demographics);
                // One row per task: the constant, then the A_2 and A_3 dummies.
                Assert.Equal(new[] { new double[] { 1, 0, 0 }, new double[] { 1, 1, 0 }, new double[] { 1, 0, 1 } }, r.X);
                b.GetNextRespondent(ref response);
                Assert.Equal(BuildRespondentResponse.RejectedByRespFilter, response);
                // After the last respondent, GetNextRespondent returns null and sets NoneLeft.
                Assert.Null(b.GetNextRespondent(ref response));
                Assert.Equal(BuildRespondentResponse.NoneLeft, response);
            }
        }

        [Fact]
        public void LabelsGroupsConstraintsAndCodeFollowTheColumns()
        {
            HBRegProject p = TestProject.Create(Data);
            // Four specs in this order. Constraints refer to them through the spec IDs in ids, not
            // through column numbers.
            Model m = NewModel(p, 2, AttributeCodingMethod.PartWorth, 3, AttributeCodingMethod.Metric, 3, AttributeCodingMethod.Covariate, 2, AttributeCodingMethod.Linear);
            string[] ids = Enumerable.Range(0, 4).Select(m.GetVariableSpecID).ToArray();
            m.XmlConstraints.XmlConstraints = new Constraint[]
            {
                new PartWorthConstraint { Variable = ids[0], Category1 = 2, Category2 = 1 },
                new PartWorthConstraint { Variable = ids[0], Category1 = 1, Category2 = 0 },
                new PartWorthConstraint { Variable = ids[1], Category1 = 1, Category2 = 0 },
                new LinearZeroConstraint { Variable = ids[2], Comparator = ConstraintComparator.GreaterThan },
                new TwoLinearsConstraint { Variable1 = ids[2], Variable2 = ids[3], Comparator = ConstraintComparator.LessThan },
            };

            // The Metric spec on X adds no label. The Covariate spec gives X [Covariate], and the
            // Part-Worth spec gives one label each for A_2 and A_3.
            Assert.Equal(new[] { "Constant", "A_2 [Part-Worth]", "A_3 [Part-Worth]", "X [Covariate]", "A [Linear]" }, Build.CreateVariableLabelList(p.VariableInfo, m));
            // One entry per coded spec: Constant 1, the two part-worth columns 2, the covariate 1
            // and the linear 1. These add up to the five labels.
            Assert.Equal(new[] { 1, 2, 1, 1 }, Build.CreateVariableGroupList(p.VariableInfo, m));
            // The list is null while constraints are not enabled, even though constraints are set.
            Assert.Null(Build.CreateConstraintList(p.VariableInfo, m, m.ConstraintInfo));
            m.XmlConstraints.Enabled = true;
            // The first entry of each pair is an index into the label list: 2 = A_3, 1 = A_2, 3 =
            // X [Covariate], 4 = A [Linear]. The constraint on the Metric spec gives no pair, and
            // the LessThan between ids[2] and ids[3] comes out as 4 then 3.
            Assert.Equal(new[] { new[] { 2, 1 }, new[] { 1, -2 }, new[] { 3, int.MaxValue }, new[] { 4, 3 } }, Build.CreateConstraintList(p.VariableInfo, m, m.ConstraintInfo));
            // The input follows the data columns ID, Y, A, X. A = 3 gives part-worths 0, 1 and
            // linear 6 − 3 = 3, and X = 0.5 goes straight into the covariate column.
            Assert.Equal(new[] { 1, 0, 1, 0.5, 3 }, Build.Code(new[] { 1, 5, 3, 0.5 }, p.VariableInfo, m));
            // A = double.Epsilon codes every A column to zero, just as a missing A does in the
            // first test.
            Assert.Equal(new[] { 1, 0, 0, 0.5, 0 }, Build.Code(new[] { 1, 5, double.Epsilon, 0.5 }, p.VariableInfo, m));
        }

        [Fact]
        public void EstimateBuildSizeStopsAtTheDemoLimit()
        {
            HBRegProject p = TestProject.Create(TestProject.DataLines(51, 3));
            // 51 respondents of three tasks each, coded as a constant plus X, which makes two
            // variables.
            Model m = NewModel(p, 3, AttributeCodingMethod.Covariate);
            int iVariables = 0, iBuilt = 0;

            long lSize = Build.EstimateBuildSize(p.DataInfo, p.DemographicData, p.TaskListInfo, p.RespondentFilterInfo, m.Settings.AlphaMatrixInfo,
                p.VariableInfo, m, new HBRegLicense(), null, ref iVariables, ref iBuilt);

            // The new HBRegLicense builds only 50 of the 51 respondents. Of their IDs, 1–9 add one
            // byte each (9) and 10–50 add two each (41 × 2).
            Assert.Equal(50, iBuilt);
            Assert.Equal(2, iVariables);
            // Each: ID length, weight, covariate count, task count, 3 × (variable count, 2 variables, y): 104 bytes and its ID's 1 or 2.
            Assert.Equal(50 * 104 + 9 + 41 * 2, lSize);
        }

        [Fact]
        public void OpenRefusesBadCategoryValuesAndUnknownFilterVariables()
        {
            // Each case below fixes the previous fault before bringing in the next, so every Open
            // fails with the one message expected.
            HBRegProject p = TestProject.Create(Data, TestProject.DemographicLines(2));
            Model m = NewModel(p, 2, AttributeCodingMethod.Linear);
            // Category values that are all zero under Linear coding are reported as uninitialized.
            SetValues(p, 0, 0, 0);
            Assert.Equal("The category values for A are uninitialized.  Values can be set on the Variables tab.", Assert.Throws<Exception>(() => Open(p, m)).Message);

            // Log-linear coding refuses any negative category value, here −2.
            m.SetVariableSpecCoding(0, AttributeCodingMethod.LogLinear);
            SetValues(p, 1, -2, 3);
            Assert.Equal("The category values for A have negative values.  Values for log-linear models may not be negative.", Assert.Throws<Exception>(() => Open(p, m)).Message);

            m.SetVariableSpecCoding(0, AttributeCodingMethod.PartWorth);
            // A filter on demographic variable 3, which this demographics file doesn't have, fails
            // at Open once filtering is on.
            p.Parameters.RespondentFilterList.Filters.Add(new RespondentFilterInfo.RespondentFilter { Variable = 3, Values = new double[] { 1 } });
            p.UseRespondentFilter = true;
            Assert.Equal("A respondent filter is defined for a demographic variable that does not exist in the file.", Assert.Throws<Exception>(() => Open(p, m)).Message);
        }

        [Fact]
        public void RespondentMissingFromDemographicsFailsOnlyWhenFiltersOrCovariatesNeedIt()
        {
            HBRegProject p = TestProject.Create(Data, TestProject.DemographicLines(1));
            Model m = NewModel(p, 2, AttributeCodingMethod.PartWorth);
            const string strMessage = "A respondent (2) could not be found in the demographics file.";

            // With no filter and no covariates, respondent 2 is built even though it is absent
            // from the demographics, and both respondents keep all three tasks.
            Assert.Equal(new[] { 3, 3 }, BuildAll(p, m).Select(r => r.X.Length));

            p.Parameters.RespondentFilterList.Filters.Add(new RespondentFilterInfo.RespondentFilter { Variable = 1, Values = new double[] { 1, 2 } });
            p.UseRespondentFilter = true;
            // Once the filter needs demographics, respondent 2's absence is an error during the
            // build rather than a rejection.
            Assert.Equal(strMessage, Assert.Throws<Exception>(() => BuildAll(p, m)).Message);

            p.UseRespondentFilter = false;
            UseCovariates(p, m);
            // Covariates alone, with filtering off, need the demographics just the same.
            Assert.Equal(strMessage, Assert.Throws<Exception>(() => BuildAll(p, m)).Message);
        }

        [Fact]
        public void MissingDependentValueFailsOnlyInAnIncludedTask()
        {
            // Respondent 1's first task has no Y.
            HBRegProject p = TestProject.Create(new[] { "ID,Y,A,X", "1,,1,0.5", "1,6,3,1" });
            Model m = NewModel(p, 2, AttributeCodingMethod.PartWorth);

            Assert.Equal("A dependent variable value in the data file is missing and there is no applicable conditional dependency on another variable.",
                Assert.Throws<Exception>(() => BuildAll(p, m)).Message);

            // Excluding that task leaves one task, and its Y of 6 is built without error.
            p.Parameters.HBRegData.TaskInfoList[0].Include = false;
            Assert.Equal(new[] { 6.0 }, BuildAll(p, m).Single().Y);
        }
    }
}
