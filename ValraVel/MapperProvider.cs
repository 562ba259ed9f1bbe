/*
 * Supplies one shared AutoMapper IMapper that converts between the PublicProtectionService
 * contract types and the app's Bo and Constants types. The mapper is built lazily on the first
 * GetMapper call. The Lazy factory runs ConfigureMapper, which registers the pairs from
 * MapProtectionService, compiles them and creates the mapper, and every later call returns that
 * same instance. A map works only in the direction it is registered, so a pair that must convert
 * both ways needs two CreateMap calls or ReverseMap.
 */
using System;
using AutoMapper;
using ValraVel.Bo.Project;
using ProjectStatus = ValraVel.Bo.ProjectStatus;
using AppVersionInfo = ValraVel.Bo.AppVersionInfo;
using PopupSupportType = ValraVel.Constants.PopupSupportType;

public sealed class MapperProvider
{
    /// <summary>
    /// The Lazy uses its default thread-safety mode, so concurrent first calls run the factory only
    /// once. If the factory throws, the Lazy caches the exception and rethrows it on every later
    /// access.
    /// </summary>
    private static readonly Lazy<IMapper> LazyMapper = new Lazy<IMapper>(() => ConfigureMapper().CreateMapper());

    public static IMapper GetMapper()
    {
        return LazyMapper.Value;
    }

    private static MapperConfiguration ConfigureMapper()
    {
        // The configuration lambda calls only MapProtectionService. Mapping any type pair it does
        // not register makes AutoMapper throw at Map time.
        var configuration = new MapperConfiguration(expression => MapProtectionService(expression));
        // Compiling here builds every mapping function inside the Lazy factory. The cost and any
        // compile errors therefore come up on the first GetMapper call, not on each pair's first
        // Map call.
        configuration.CompileMappings();
        return configuration;
    }

    /// <summary>
    /// Properties are matched by name under AutoMapper's conventions. Most pairs go one way:
    /// service to Bo for types such as RemoteServices, ProjectStatus and Subscription, and Bo to
    /// service for CreateProjectVersion, TrialInfo and the protection requests.
    /// </summary>
    private static void MapProtectionService(IMapperConfigurationExpression p)
    {
        p.CreateMap<ValraVel.PublicProtectionService.RemoteServices, ValraVel.Bo.Settings.RemoteServices>();
        p.CreateMap<ValraVel.PublicProtectionService.LicenseServer, ValraVel.Bo.Settings.LicenseServer>();
        p.CreateMap<ValraVel.PublicProtectionService.LicenseService, ValraVel.Bo.Settings.LicenseService >();
        p.CreateMap<ValraVel.PublicProtectionService.AppVersionInfo, AppVersionInfo>();
        p.CreateMap<ValraVel.PublicProtectionService.ProjectStatus, ProjectStatus>();
        p.CreateMap<ValraVel.PublicProtectionService.PopupSupportType, PopupSupportType>();
        p.CreateMap<ValraVel.PublicProtectionService.ProjectShortDetails, ValraVel.Bo.ProjectShortDetails>();
        p.CreateMap<ValraVel.PublicProtectionService.PublicProductVersion, PublicProductVersion>();
        p.CreateMap<ValraVel.PublicProtectionService.SymmetricKey, ValraVel.Bo.SymmetricKey>();
        p.CreateMap<ValraVel.PublicProtectionService.ProjectVersionInfo2, ValraVel.Bo.ProjectVersionInfo2>();
        p.CreateMap<ValraVel.Bo.CreateProjectVersion, ValraVel.PublicProtectionService.CreateProjectVersion>();
        p.CreateMap<ValraVel.Bo.TrialInfo, ValraVel.PublicProtectionService.TrialInfo>();
        p.CreateMap<ValraVel.Bo.FileSignature, ValraVel.PublicProtectionService.FileSignature>();
        p.CreateMap<ValraVel.PublicProtectionService.FileSignature, ValraVel.Bo.FileSignature>();
        // ReverseMap also registers PlatformType from service to Constants. DevelopmentLanguage
        // and ProtectionScheme get their reverse direction from separate CreateMap calls instead.
        p.CreateMap<ValraVel.Constants.PlatformType, ValraVel.PublicProtectionService.PlatformType>().ReverseMap();
        p.CreateMap<ValraVel.Constants.BuildPlatformType, ValraVel.PublicProtectionService.BuildPlatformType>();
        p.CreateMap<ValraVel.Constants.LibraryType, ValraVel.PublicProtectionService.LibraryType>();
        p.CreateMap<ValraVel.Constants.DevelopmentLanguage, ValraVel.PublicProtectionService.DevelopmentLanguage>();
        p.CreateMap<ValraVel.PublicProtectionService.DevelopmentLanguage, ValraVel.Constants.DevelopmentLanguage>();
        p.CreateMap<ValraVel.Constants.ProtectionScheme, ValraVel.PublicProtectionService.ProtectionScheme>();
        p.CreateMap<ValraVel.PublicProtectionService.ProtectionScheme, ValraVel.Constants.ProtectionScheme>();
        p.CreateMap<ValraVel.PublicProtectionService.Subscription, ValraVel.Bo.Subscription>();
        p.CreateMap<ValraVel.Constants.DevelopmentLanguage, ValraVel.PublicProtectionService.DevelopmentLanguage>();
        p.CreateMap<ValraVel.Constants.PlatformType, ValraVel.PublicProtectionService.PlatformType>();
        p.CreateMap<ValraVel.Constants.BuildPlatformType, ValraVel.PublicProtectionService.BuildPlatformType>();
        p.CreateMap<ValraVel.Constants.LibraryType, ValraVel.PublicProtectionService.LibraryType>();

        // FileData2, FileContent, FileContentType and FileSignature are registered in both
        // directions, so these values can be converted out to the service types and back into Bo
        // types. FileData2Result converts only from service to Bo.
        p.CreateMap<ValraVel.Bo.FileData2, ValraVel.PublicProtectionService.FileData2>();
        p.CreateMap<ValraVel.PublicProtectionService.FileData2, ValraVel.Bo.FileData2>();
        p.CreateMap<ValraVel.Bo.FileContent, ValraVel.PublicProtectionService.FileContent>();
        p.CreateMap<ValraVel.PublicProtectionService.FileContent, ValraVel.Bo.FileContent>();
        p.CreateMap<ValraVel.Constants.FileContentType, ValraVel.PublicProtectionService.FileContentType>();
        p.CreateMap<ValraVel.PublicProtectionService.FileContentType, ValraVel.Constants.FileContentType>();
        p.CreateMap<ValraVel.Bo.FileSignature, ValraVel.PublicProtectionService.FileSignature>();
        p.CreateMap<ValraVel.PublicProtectionService.FileSignature, ValraVel.Bo.FileSignature>();
        p.CreateMap<ValraVel.Constants.ProtectionScheme, ValraVel.PublicProtectionService.ProtectionScheme>();
        // When a source and destination member have different types, AutoMapper converts that
        // member through the map registered for that type pair. Such nested maps must exist in
        // this method as well.
        p.CreateMap<ValraVel.Bo.CreateManualProtectionRequest, ValraVel.PublicProtectionService.CreateManualProtectionRequest>();
        p.CreateMap<ValraVel.Bo.CreateAutomaticProtectionRequest, ValraVel.PublicProtectionService.CreateAutomaticProtectionRequest>();
        p.CreateMap<ValraVel.PublicProtectionService.FileData2Result, ValraVel.Bo.FileData2Result>();
        p.CreateMap<ValraVel.Constants.ExternalFileType, ValraVel.PublicProtectionService.ExternalFileType>();
        p.CreateMap<ValraVel.Bo.ExternalFile, ValraVel.PublicProtectionService.ExternalFile>();
        p.CreateMap<ValraVel.Bo.LoaderData, ValraVel.PublicProtectionService.LoaderData>();
        // Together with the service-to-Bo SymmetricKey map registered earlier, this makes
        // SymmetricKey convert in both directions.
        p.CreateMap<ValraVel.Bo.SymmetricKey, ValraVel.PublicProtectionService.SymmetricKey>();
    }

    private static void MapPluginsXml(IMapperConfigurationExpression p)
    {
        p.CreateMap<ValraVel.Constants.ShowActivationPopupType, ValraVel.Bo.PluginsXml.ShowActivationPopupType>();
        p.CreateMap<ValraVel.Constants.ShowRegistrationPopupType, ValraVel.Bo.PluginsXml.ShowRegistrationPopupType>();
        p.CreateMap<ValraVel.Constants.PopupCloseBehavior, ValraVel.Bo.PluginsXml.PopupCloseBehavior>();
        p.CreateMap<ValraVel.Constants.PopupSupportType, ValraVel.Bo.PluginsXml.PopupSupportType>();
    }
}
