/*
 * Runs each service job through the string-named calls, on the database ServiceTest seeds: p1 is
 * used by child c1, and p2 is unused.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using Xunit;

namespace com.evrivo.lib.parametrages.Back.Tests
{
    /// <summary>
    /// One test a job, through the string calls of the service.
    /// </summary>
    public class JobTests : ServiceTest
    {
        [Fact]
        public void Headers()
        {
            var header = Service.GetParameterHeader(typeof(Parent).FullName, Assembly);
            Assert.True(header.Addable && header.Deletable);
            // Only the two ParameterEdit properties appear, in this order. Note has no
            // ParameterEdit and is absent, Code alone is required, and DocTypes joins the types
            // with commas.
            Assert.Equal(new[] { "Code:True:*", "Name:False:pdf,png" }, header.EntityHeaders.Select(c => $"{c.PropertyName}:{c.IsRequired}:{c.DocTypes}"));
            Assert.Equal("ParentId", header.ChildsData["Child"]);
        }

        [Fact]
        public async Task Rows()
        {
            var children = (ParameterEntitiesData<Child>)await Service.GetParameterEntities(typeof(Child).FullName, Assembly);
            var child = Assert.Single(children.Datas);
            // ForeignData maps the display name Parent to the linked parent's Name, which is P1.
            Assert.Equal(("c1", "L", "p1", "P1"), (child.Data.Id, child.Data.Label, child.Data.ParentId, child.ForeignData["Parent"]));
            var parents = (ParameterEntitiesData<Parent>)await Service.GetParameterEntities(typeof(Parent).FullName, Assembly);
            // p1 can't be deleted because c1 uses it, and p2 can; p1's Note is null and prints as
            // empty. Sorted so the check doesn't depend on row order.
            Assert.Equal(new[] { "p1:False:", "p2:True:" }, parents.Datas.Select(p => $"{p.Data.Id}:{p.CanBeDeleted}:{p.Data.Note}").OrderBy(s => s));
        }

        [Fact]
        public async Task SelectValues()
        {
            var values = await Service.GetSelectValues(typeof(Child).FullName, Assembly, "Parent");
            // Keys are parent Ids; values are the Name given by EntityPropertyName.
            Assert.Equal(new Dictionary<string, string> { ["p1"] = "P1", ["p2"] = "P2" }, values);
        }

        [Fact]
        public async Task AddThenUpdate()
        {
            await Save<Parent>(new { Code = "C", Name = "new", Note = "kept" });
            var added = Context.Parents.Single(p => p.Code == "C");
            // No Id was sent, so the saved row was given one.
            Assert.False(string.IsNullOrEmpty(added.Id));
            // Same Id and same unique Code: an update, and only the edit columns are copied.
            await Save<Parent>(new { added.Id, Code = "C", Name = "renamed", Note = "ignored" });
            var updated = Context.Parents.Single(p => p.Code == "C");
            Assert.Equal((added.Id, "renamed", "kept"), (updated.Id, updated.Name, updated.Note));
        }

        [Fact]
        public async Task Delete()
        {
            await Service.Delete(typeof(Parent).FullName, Assembly, "p2");
            // The row stays, marked Deleted, yet both the rows and the select values leave it out
            // afterwards.
            Assert.True(Context.Parents.Find("p2").Deleted);
            var rows = (ParameterEntitiesData<Parent>)await Service.GetParameterEntities(typeof(Parent).FullName, Assembly);
            Assert.Equal("p1", Assert.Single(rows.Datas).Data.Id);
            Assert.Equal(new[] { "p1" }, (await Service.GetSelectValues(typeof(Child).FullName, Assembly, "Parent")).Keys);
        }
    }
}
