/*
 * Tests the model manager's editable and read-only models. Specs are added, set, swapped and
 * removed, and the editable model follows type changes made in the project's variable table. Specs
 * renders each spec as variable:coding, so a whole model compares as one string.
 */
using System;
using System.Linq;

using BRASATEC.Analysis.HBReg.Project;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.HBReg;
using Xunit;

namespace BRASATEC.Tests
{
    public class ModelTests
    {
        private static string Specs(IModel model)
        {
            return string.Join(" ", Enumerable.Range(0, model.VariableSpecCount).Select(i => model.GetVariableSpecVariable(i) + ":" + model.GetVariableSpecCoding(i)));
        }

        [Fact]
        public void SpecsAreAddedSetSwappedAndRemoved()
        {
            HBRegProject project = TestProject.Create(TestProject.DataLines(2, 3));
            IModelManager manager = project.ModelManager;

            // A read-only fetch fails until an editable fetch has created the model, and that
            // creation marks the project dirty.
            Assert.Equal("The model could not be found.", Assert.Throws<Exception>(() => manager.GetModel(1, project.VariableInfo, true)).Message);
            IModel model = manager.GetModel(1, project.VariableInfo, false);
            Assert.True(project.IsDirty);

            model.AddVariableSpec(2, AttributeCodingMethod.PartWorth);
            // A spec added without arguments shows as variable −1 with Allocation coding.
            model.AddVariableSpec();
            model.SetVariableSpec(1, 3, AttributeCodingMethod.Linear);
            model.SwapVariableSpec(0, 1);
            model.AddVariableSpec();
            // Trace: [2:PartWorth], then an empty spec is added, index 1 is set to 3:Linear, the
            // two are swapped, and a second empty spec is appended.
            Assert.Equal("3:Linear 2:PartWorth -1:Allocation", Specs(model));

            // The read-only copy leaves out empty rows, keeps the spec IDs and is cut off from the model.
            IModel copy = manager.GetModel(1, project.VariableInfo, true);
            Assert.Equal("3:Linear 2:PartWorth", Specs(copy));
            Assert.Equal(model.GetVariableSpecID(1), copy.GetVariableSpecID(1));
            copy.RemoveVariableSpec(0);
            // Removing from the copy leaves all three of the model's specs, the empty one
            // included.
            Assert.Equal(3, model.VariableSpecCount);

            model.RemoveEmptyVariableSpecs();
            model.RemoveVariableSpec(0);
            Assert.Equal("2:PartWorth", Specs(model));
            // After these removals only index 0 exists.
            Assert.Throws<ArgumentException>(() => model.RemoveVariableSpec(1));
            // A repeated editable fetch returns the same instance.
            Assert.Same(model, manager.GetModel(1, project.VariableInfo, false));
        }

        [Fact]
        public void ModelFollowsVariableTypeChanges()
        {
            HBRegProject project = TestProject.Create(TestProject.DataLines(2, 3));
            IModel model = project.ModelManager.GetModel(1, project.VariableInfo, false);
            model.AddVariableSpec(2, AttributeCodingMethod.PartWorth);
            model.AddVariableSpec(3, AttributeCodingMethod.Linear);
            project.Save();
            VariableTable table = project.Parameters.VariableTable;

            // An attribute keeps its coding, and a second editable fetch adds no second set of handlers.
            table.SetVariableType(3, VariableType.Attribute);
            Assert.Equal("2:PartWorth 3:Linear", Specs(model));
            project.ModelManager.GetModel(1, project.VariableInfo, false);
            int iDirtyEvents = 0;
            project.Parameters.ModelManager.DirtyChanged += (sender, e) => iDirtyEvents++;
            // PriceVariable turns the coding into PriceContinuous, dirties the project and raises
            // DirtyChanged exactly once.
            table.SetVariableType(3, VariableType.PriceVariable);
            Assert.Equal("2:PartWorth 3:PriceContinuous", Specs(model));
            Assert.True(project.IsDirty);
            Assert.Equal(1, iDirtyEvents);

            table.SetVariableType(3, VariableType.Attribute);
            // Switching back to Attribute gives Allocation rather than the earlier Linear.
            Assert.Equal("2:PartWorth 3:Allocation", Specs(model));

            table.SetVariableType(2, VariableType.IgnoredAttribute);
            // Ignoring attribute 2 removes its spec from the model, while the table keeps the new
            // type.
            Assert.Equal("3:Allocation", Specs(model));
            Assert.Equal(VariableType.IgnoredAttribute, table.Variables[2].Type);
        }
    }
}
