/*
 * Runs a console walk-through of the parameter service over an in-memory EF Core database, with
 * Country marked addable and deletable and City marked addable only. Main first registers one
 * data-access object per entity type in ContainerManager, all on one shared context. This must
 * happen before any service call, since CountryChecker resolves the City one when asked. Each step
 * names its type by full name plus assembly name and sends a row as JSON. Run prints a refused
 * step with its exception, so the later steps still run.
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

namespace com.evrivo.lib.parametrages.Back.Example
{
    /// <summary>
    /// Names City as the child table of Country, linked through City.CountryId.
    /// </summary>
    [ParameterAdd, ParameterDelete]
    [ParameterHierarchy(TypeName = "City", ForeignKey = "CountryId")]
    public class Country : IParametrable
    {
        public string Id { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// Code must be filled and must not repeat among Country rows that are not deleted.
        /// </summary>
        [ParameterEdit(DisplayName = "Code"), ParameterRequired, ParameterUnique]
        public string Code { get; set; }
        [ParameterEdit(DisplayName = "Name")]
        public string Name { get; set; }
    }

    [ParameterAdd]
    public class City : IParametrable
    {
        public string Id { get; set; }
        public bool Deleted { get; set; }
        [ParameterEdit(DisplayName = "Name"), ParameterRequired]
        public string Name { get; set; }
        /// <summary>
        /// Shown as a select: the stored value is a Country Id, and the text shown is the Name read
        /// through the Country navigation property.
        /// </summary>
        [ParameterEdit(DisplayName = "Country", EParameterType = EParameterType.Select, EntityAttributeName = "Country", EntityPropertyName = "Name")]
        public string CountryId { get; set; }
        /// <summary>
        /// The navigation property named by EntityAttributeName above; EF Core pairs it with
        /// CountryId by convention.
        /// </summary>
        public Country Country { get; set; }
    }

    /// <summary>
    /// A country that has a city can't be deleted.
    /// </summary>
    public class CountryChecker : IDataChecker<Country>
    {
        /// <summary>
        /// Lists the CountryId of every live city, kept only when ids is null or contains it. With
        /// Paris in fr and ids {fr, it}, this gives [fr], so France is kept and Italy may go. A
        /// country with several cities appears once per city.
        /// </summary>
        public async Task<List<string>> GetNonDeletable(List<string> ids)
        {
            var cities = await ContainerManager.Resolve<IAsyncDao<City>>().ListAsync(new Specification<City> { Criteria = c => !c.Deleted });
            return cities.Select(c => c.CountryId).Where(id => ids == null || ids.Contains(id)).ToList();
        }
    }

    public class ExampleContext : DbContext
    {
        public DbSet<Country> Countries { get; set; }
        public DbSet<City> Cities { get; set; }

        /// <summary>
        /// Every ExampleContext opens the in-memory store named example, and contexts using the
        /// same name share its rows within the process.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder options) => options.UseInMemoryDatabase("example");
    }

    public static class Program
    {
        public static async Task Main()
        {
            var context = new ExampleContext();
            // Both data-access objects share one context, so rows saved through one are visible to
            // the other.
            ContainerManager.Register<IAsyncDao<Country>>(new AsyncDao<Country>(context));
            ContainerManager.Register<IAsyncDao<City>>(new AsyncDao<City>(context));
            IParameterBackService service = new ParameterBackService();
            // Each service call below takes its type as this pair of strings.
            var assembly = typeof(Program).Assembly.GetName().Name;
            var country = typeof(Country).FullName;
            var city = typeof(City).FullName;

            Print("Headers of Country", service.GetParameterHeader(country, assembly));
            await Run("Add France", () => service.AddOrUpdate(country, assembly, JsonConvert.SerializeObject(new { Id = "fr", Code = "FR", Name = "France" })));
            await Run("Add Italy", () => service.AddOrUpdate(country, assembly, JsonConvert.SerializeObject(new { Id = "it", Code = "IT", Name = "Italie" })));
            // No Code is sent and Code is required, so this step is expected to print as refused.
            await Run("Add a country without code", () => service.AddOrUpdate(country, assembly, JsonConvert.SerializeObject(new { Name = "Nowhere" })));
            // Same Id as the row added above, so this renames Italy instead of adding a row.
            await Run("Update Italy", () => service.AddOrUpdate(country, assembly, JsonConvert.SerializeObject(new { Id = "it", Code = "IT", Name = "Italy" })));
            await Run("Add Paris", () => service.AddOrUpdate(city, assembly, JsonConvert.SerializeObject(new { Name = "Paris", CountryId = "fr" })));
            Print("Rows of City", await service.GetParameterEntities(city, assembly));
            Print("Rows of Country", await service.GetParameterEntities(country, assembly));
            // Keys are Country Ids and values are their Names, read through the column's
            // EntityPropertyName.
            Print("Select values of the Country column of City", await service.GetSelectValues(city, assembly, "Country"));
            // Paris uses fr, so CountryChecker lists it and this delete is refused; Italy has no
            // city and is marked Deleted while its row stays.
            await Run("Delete France", () => service.Delete(country, assembly, "fr"));
            await Run("Delete Italy", () => service.Delete(country, assembly, "it"));
            // Italy no longer appears among the rows once deleted.
            Print("Rows of Country", await service.GetParameterEntities(country, assembly));
        }

        private static void Print(string title, object result) =>
            Console.WriteLine($"{title}: {JsonConvert.SerializeObject(result, Formatting.Indented)}");

        /// <summary>
        /// Awaits the job and prints done, or catches any exception and prints its type and
        /// message, so one refused step doesn't end Main.
        /// </summary>
        private static async Task Run(string title, Func<Task> job)
        {
            try
            {
                await job();
                Console.WriteLine($"{title}: done");
            }
            catch (Exception e)
            {
                Console.WriteLine($"{title}: refused, {e.GetType().Name}: {e.Message}");
            }
        }
    }
}
