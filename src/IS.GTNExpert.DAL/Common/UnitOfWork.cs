/*
 * Entity Framework context for the application database; the connection string comes from the
 * GTNEXPERT_DB environment variable, with a local file name as the fallback. The model maps
 * operations, taxi permits and both person subtypes to their own tables. ForeignKeyNameConvention
 * is added ahead of EF's multiplicity convention, so foreign keys are found by the TypeName_Id
 * naming rule.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.ModelConfiguration.Conventions;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.Common
{
    /// <summary>
    /// Контекст базы данных GTNExpert
    /// </summary>
    public class UnitOfWork : UnitOfWorkBase
    {
        /// <summary>
        /// Строка подключения по умолчанию, если не задана переменная GTNEXPERT_DB
        /// </summary>
        public const string DefaultConnectionString = "Data Source=gtnexpert.db";

        static UnitOfWork()
        {
            // A null initializer stops EF from creating or checking the schema, so the database
            // must already exist, as the example builds it from a script.
            Database.SetInitializer<UnitOfWork>(null);
        }

        /// <param name="isLazyLoading">Включить отложенную загрузку</param>
        public UnitOfWork(bool isLazyLoading)
            : base(Environment.GetEnvironmentVariable("GTNEXPERT_DB") ?? DefaultConnectionString)
        {
            // With lazy loading off, navigation properties stay empty unless they are included in
            // a query or loaded explicitly.
            Configuration.LazyLoadingEnabled = isLazyLoading;
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Table names are the singular type names, such as Taxi and PhysicalPerson.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            modelBuilder.Conventions.AddBefore<ForeignKeyAssociationMultiplicityConvention>(new ForeignKeyNameConvention());
            modelBuilder.Ignore<DomainObject>();
            // Mapping the base type and the derived type to separate tables gives table-per-type,
            // where each Taxi row pairs with an Operation row that has the same key.
            modelBuilder.Entity<Platform.Core.Data.Operation>().ToTable("Operation");
            modelBuilder.Entity<Core.Data.Taxi>().ToTable("Taxi");
            modelBuilder.Entity<PhysicalPerson>().ToTable("PhysicalPerson");
            modelBuilder.Entity<JuridicalPerson>().ToTable("JuridicalPerson");
            modelBuilder.Entity<RegionReceiptInvoiceWaybill>();
        }
    }

    /// <summary>
    /// Внешний ключ вида ИмяТипа_Id
    /// </summary>
    public class ForeignKeyNameConvention : ForeignKeyDiscoveryConvention
    {
        protected override bool MatchDependentKeyProperty(AssociationType associationType, AssociationEndMember dependentAssociationEnd,
            EdmProperty dependentProperty, EntityType principalEntityType, EdmProperty principalKeyProperty)
        {
            // For example, PaidAction.Operation_Id matches the principal type Operation with key
            // Id, while a property named OperationId would not be taken as the key.
            return dependentProperty.Name == principalEntityType.Name + "_" + principalKeyProperty.Name;
        }
    }
}
