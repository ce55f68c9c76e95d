/*
 * Checks each refusal rule and the exception type it throws, on the seeded database: p1 with Code
 * A, p2 with Code B, and c1 with Label L under p1.
 */
using System;
using System.Threading.Tasks;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using Xunit;

namespace com.evrivo.lib.parametrages.Back.Tests
{
    /// <summary>
    /// The rules the jobs rest on, through the string calls of the service.
    /// </summary>
    public class RuleTests : ServiceTest
    {
        [Fact]
        public async Task RequiredFieldIsRefusedNullOrEmpty()
        {
            // Both a value sent as null and an empty string count as missing.
            await Assert.ThrowsAsync<ParametrableRequiredException>(() => Save<Parent>(new { Code = (string)null }));
            await Assert.ThrowsAsync<ParametrableRequiredException>(() => Save<Parent>(new { Code = "" }));
        }

        [Fact]
        public async Task UniqueValues()
        {
            // A is p1's Code, and p1 is live.
            await Assert.ThrowsAsync<ParametrableUniqueFieldException>(() => Save<Parent>(new { Code = "A" }));
            // The value of a deleted row may be reused.
            await Service.Delete(typeof(Parent).FullName, Assembly, "p2");
            // B belonged to p2, deleted just above.
            await Save<Parent>(new { Code = "B" });
            // A group clashes only when every column matches.
            await Save<Child>(new { Label = "L", ParentId = "p2" });
            // Clashes with c1, which has Label L and ParentId p1; the row saved just above under
            // p2 matched on Label only.
            await Assert.ThrowsAsync<ParametrableUniqueFieldException>(() => Save<Child>(new { Label = "L", ParentId = "p1" }));
        }

        /// <summary>
        /// Locked has no class attributes, so any save is refused.
        /// </summary>
        [Fact]
        public async Task AddIsRefusedWithoutParameterAdd() =>
            await Assert.ThrowsAsync<ParametrableConfigurationException>(() => Save<Locked>(new { Name = "x" }));

        [Fact]
        public async Task DeleteIsRefused()
        {
            // Without [ParameterDelete], without a data checker, and for an id the checker lists.
            await Assert.ThrowsAsync<ParametrableConfigurationException>(() => Service.Delete(typeof(Locked).FullName, Assembly, "x"));
            // Child has ParameterDelete but no IDataChecker<Child> exists, which is also a
            // configuration error.
            await Assert.ThrowsAsync<ParametrableConfigurationException>(() => Service.Delete(typeof(Child).FullName, Assembly, "c1"));
            // ParentChecker lists p1 because c1 uses it.
            await Assert.ThrowsAsync<ParametrableDeleteException>(() => Service.Delete(typeof(Parent).FullName, Assembly, "p1"));
            // No refused delete marked its row Deleted.
            Assert.False(Context.Children.Find("c1").Deleted || Context.Parents.Find("p1").Deleted);
        }

        /// <summary>
        /// Child has no edit column with the display name Unknown.
        /// </summary>
        [Fact]
        public async Task SelectValuesOfUnknownDisplayNameAreRefused() =>
            await Assert.ThrowsAsync<ParametrableConfigurationException>(() => Service.GetSelectValues(typeof(Child).FullName, Assembly, "Unknown"));

        [Fact]
        public void HeadersOfTableWithoutClassAttributes()
        {
            var header = Service.GetParameterHeader(typeof(Locked).FullName, Assembly);
            Assert.False(header.Addable || header.Deletable);
            Assert.Empty(header.ChildsData);
        }

        /// <summary>
        /// System.String doesn't implement IParametrable; xUnit's Throws requires exactly
        /// Exception, not a subclass.
        /// </summary>
        [Fact]
        public void TypeThatIsNotParametrableIsRefused() =>
            Assert.Throws<Exception>(() => Service.GetParameterHeader(typeof(string).FullName, typeof(string).Assembly.GetName().Name));
    }
}
