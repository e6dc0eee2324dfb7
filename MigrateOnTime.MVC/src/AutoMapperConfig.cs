/*
 * Registers AutoMapper maps between the OnTime API models and the MVC app's own models, in both
 * directions for each pair. Most pairs map by matching member names; the rules below rename
 * members whose names differ (Id to ExternalId, ExternalId to Key, Label to Name) and set fixed
 * values, such as Selected true on mapped projects, releases and users. Model.SecurityRole maps to
 * two MVC types, SecurityRoleMap and SecurityRole.
 */
using AutoMapper;
using MigrateOnTime.MVC.Models;
using Model = MigrateOnTime.OnTimeApi.Models;

namespace MigrateOnTime.MVC
{
  public static class AutoMapperConfig
  {
    public static void CreateMappings()
    {
      // Passes the configuring overload as a method group, so AutoMapper's static Mapper is built
      // from exactly these maps.
      Mapper.Initialize(CreateMappings);
    }

    /// <summary>
    /// Adds the shared maps to a configuration, so that a program can initialize them together
    /// with its own.
    /// </summary>
    public static void CreateMappings(IMapperConfigurationExpression cfg)
    {
      // ItemType
      cfg.CreateMap<Model.ItemType, ItemType>()
        .ForMember(dest => dest.ExternalId, opt => opt.MapFrom(src => src.Id));
      cfg.CreateMap<ItemType, Model.ItemType>();

      // SecurityRole
      cfg.CreateMap<Model.SecurityRole, SecurityRoleMap>();
      cfg.CreateMap<SecurityRoleMap, Model.SecurityRole>();

      // Project
      cfg.CreateMap<Model.Project, Project>()
        .ForMember(dest => dest.Key, opt => opt.MapFrom(src => src.ExternalId))
        .ForMember(dest => dest.Selected, opt => opt.MapFrom(src => true));
      cfg.CreateMap<Project, Model.Project>()
        .ForMember(dest => dest.ExternalId, opt => opt.MapFrom(src => src.Key));

      // Release
      cfg.CreateMap<Model.Release, Release>()
        .ForMember(dest => dest.Key, opt => opt.MapFrom(src => src.ExternalId))
        .ForMember(dest => dest.Selected, opt => opt.MapFrom(src => true));
      cfg.CreateMap<Release, Model.Release>();

      // Priority
      cfg.CreateMap<Model.Priority, PriorityType>();
      cfg.CreateMap<PriorityType, Model.Priority>();

      // Status
      cfg.CreateMap<Model.Status, StatusType>();
      cfg.CreateMap<StatusType, Model.Status>();

      // CustomField
      cfg.CreateMap<Model.CustomField, CustomFieldType>()
        .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Label));
      cfg.CreateMap<CustomFieldType, Model.CustomField>()
        .ForMember(dest => dest.Label, opt => opt.MapFrom(src => src.Name));

      // User
      cfg.CreateMap<Model.User, User>()
        .ForMember(dest => dest.Name, opt => opt.MapFrom(src => string.Format("{0} {1} - {2}", src.FirstName, src.LastName, src.Email)))
        .ForMember(dest => dest.Selected, opt => opt.MapFrom(src => true))
        .ForMember(dest => dest.ExistsOnTime, opt => opt.MapFrom(src => false));
      cfg.CreateMap<User, Model.User>();
      cfg.CreateMap<Model.SecurityRole, SecurityRole>();
      cfg.CreateMap<SecurityRole, Model.SecurityRole>();
    }
  }
}
