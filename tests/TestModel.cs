/*
 * Defines the test model and the base fixture. Parent is addable, deletable and the parent of
 * Child; Child is addable and deletable but has no data checker; Locked carries no class
 * attributes. Each ServiceTest constructor builds a TestContext on a fresh in-memory database and
 * registers one data-access object per type on it in ContainerManager. It then seeds the rows, all
 * before the test method runs. ParentChecker resolves the Child data-access object each time it is
 * called, so it reads through the context of the current test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.evrivo.lib.parametrages.Back.Enum;
using com.evrivo.lib.parametrages.Back.Services.Implementations;
using com.evrivo.lib.parametrages.Back.Services.Interfaces;
using com.evrivo.lib.parametrages.Commons.Attributes;
using com.evrivo.lib.parametrages.Commons.DataChecker;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.NetStandardLib.IocUtils;
using com.evrivo.NetStandardLib.IocUtils.Data;
using com.evrivo.NetStandardLib.IocUtils.Data.Interfaces;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Xunit;

// ContainerManager is static: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace com.evrivo.lib.parametrages.Back.Tests
{
    [ParameterAdd, ParameterDelete]
    [ParameterHierarchy(TypeName = "Child", ForeignKey = "ParentId")]
    public class Parent : IParametrable
    {
        public string Id { get; set; }
        public bool Deleted { get; set; }
        [ParameterEdit(DisplayName = "Code"), ParameterRequired, ParameterUnique]
        public string Code { get; set; }
        /// <summary>
        /// Gives the Name header the DocTypes pdf,png.
        /// </summary>
        [ParameterEdit(DisplayName = "Name"), ParameterDocType(Types = new[] { "pdf", "png" })]
        public string Name { get; set; }
        /// <summary>
        /// Has no ParameterEdit, so headers skip it, and the AddThenUpdate test expects an update
        /// to leave it unchanged.
        /// </summary>
        public string Note { get; set; }
    }

    /// <summary>
    /// Deletable, but without a data checker.
    /// </summary>
    [ParameterAdd, ParameterDelete]
    public class Child : IParametrable
    {
        public string Id { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// Label and ParentId share Group 1, so a Child is refused only when a live child has both
        /// the same Label and the same ParentId.
        /// </summary>
        [ParameterEdit(DisplayName = "Label"), ParameterUnique(Group = 1)]
        public string Label { get; set; }
        [ParameterEdit(DisplayName = "Parent", EParameterType = EParameterType.Select, EntityAttributeName = "Parent", EntityPropertyName = "Name"), ParameterUnique(Group = 1)]
        public string ParentId { get; set; }
        public Parent Parent { get; set; }
    }

    public class Locked : IParametrable
    {
        public string Id { get; set; }
        public bool Deleted { get; set; }
        [ParameterEdit(DisplayName = "Name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// A parent used by a live child can't be deleted.
    /// </summary>
    public class ParentChecker : IDataChecker<Parent>
    {
        /// <summary>
        /// Returns the ParentId of every live child, filtered to ids when ids isn't null. With the
        /// seeded data, ids {p1, p2} gives [p1]; null ids give every used parent, once per child.
        /// </summary>
        public async Task<List<string>> GetNonDeletable(List<string> ids)
        {
            var children = await ContainerManager.Resolve<IAsyncDao<Child>>().ListAsync(new Specification<Child> { Criteria = c => !c.Deleted });
            return children.Select(c => c.ParentId).Where(id => ids == null || ids.Contains(id)).ToList();
        }
    }

    public class TestContext : DbContext
    {
        public DbSet<Parent> Parents { get; set; }
        public DbSet<Child> Children { get; set; }
        public DbSet<Locked> Locked { get; set; }

        /// <summary>
        /// A new Guid name per context gives each test its own empty store, so the seeded Ids such
        /// as p1 don't collide across tests.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder options) => options.UseInMemoryDatabase(Guid.NewGuid().ToString());
    }

    /// <summary>
    /// Each test gets a new database, registered as an application does: two parents, p1 used by the child c1.
    /// </summary>
    public abstract class ServiceTest
    {
        /// <summary>
        /// Model types are looked up by full name in this assembly, so this must match the test
        /// project's assembly name.
        /// </summary>
        protected const string Assembly = "com.evrivo.lib.parametrages.Back.Tests";
        protected readonly IParameterBackService Service = new ParameterBackService();
        protected readonly TestContext Context = new TestContext();

        protected ServiceTest()
        {
            ContainerManager.Register<IAsyncDao<Parent>>(new AsyncDao<Parent>(Context));
            ContainerManager.Register<IAsyncDao<Child>>(new AsyncDao<Child>(Context));
            ContainerManager.Register<IAsyncDao<Locked>>(new AsyncDao<Locked>(Context));
            // Adding c1 with its Parent navigation also inserts p1, and EF Core sets c1.ParentId
            // to p1.
            Context.Children.Add(new Child { Id = "c1", Label = "L", Parent = new Parent { Id = "p1", Code = "A", Name = "P1" } });
            Context.Parents.Add(new Parent { Id = "p2", Code = "B", Name = "P2", Note = "note" });
            // Saved before any test body runs, so the service reads the seeded rows.
            Context.SaveChanges();
        }

        /// <summary>
        /// Serializes the anonymous object to JSON, so a test can send only some properties, or an
        /// explicit null, for a T row.
        /// </summary>
        protected Task Save<T>(object data) => Service.AddOrUpdate(typeof(T).FullName, Assembly, JsonConvert.SerializeObject(data));
    }
}
