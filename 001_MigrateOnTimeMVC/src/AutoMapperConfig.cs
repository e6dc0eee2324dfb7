using AutoMapper;
using MigrateOnTime.MVC.Models;
using Model = MigrateOnTime.OnTimeApi.Models;

namespace MigrateOnTime.MVC
{
  public static class AutoMapperConfig
  {
    /// <summary>
    /// Registers every map on the static Mapper. It must run once before any Mapper.Map call, or
    /// those calls find no map.
    /// </summary>
    public static void CreateMappings()
    {
      // ItemType
      Mapper.CreateMap<Model.ItemType, ItemType>()
        .ForMember(dest => dest.ExternalId, opt => opt.MapFrom(src => src.Id));
      Mapper.CreateMap<ItemType, Model.ItemType>();

      // SecurityRole
      Mapper.CreateMap<Model.SecurityRole, SecurityRoleMap>();
      Mapper.CreateMap<SecurityRoleMap, Model.SecurityRole>();

      // Project
      Mapper.CreateMap<Model.Project, Project>()
        .ForMember(dest => dest.Key, opt => opt.MapFrom(src => src.ExternalId))
        .ForMember(dest => dest.Selected, opt => opt.UseValue(true));
      // Key goes back into ExternalId, so a project read from the API keeps its external id on the
      // way back.
      Mapper.CreateMap<Project, Model.Project>()
        .ForMember(dest => dest.ExternalId, opt => opt.MapFrom(src => src.Key));

      // Release
      Mapper.CreateMap<Model.Release, Release>()
        .ForMember(dest => dest.Key, opt => opt.MapFrom(src => src.ExternalId))
        .ForMember(dest => dest.Selected, opt => opt.UseValue(true));
      Mapper.CreateMap<Release, Model.Release>();

      // Priority
      Mapper.CreateMap<Model.Priority, PriorityType>();
      Mapper.CreateMap<PriorityType, Model.Priority>();

      // Status
      Mapper.CreateMap<Model.Status, StatusType>();
      Mapper.CreateMap<StatusType, Model.Status>();

      // CustomField
      Mapper.CreateMap<Model.CustomField, CustomFieldType>()
        .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Label));
      Mapper.CreateMap<CustomFieldType, Model.CustomField>()
        .ForMember(dest => dest.Label, opt => opt.MapFrom(src => src.Name));

      // User
      Mapper.CreateMap<Model.User, User>()
        .ForMember(dest => dest.Name, opt => opt.MapFrom(src => string.Format("{0} {1} - {2}", src.FirstName, src.LastName, src.Email)))
        .ForMember(dest => dest.Selected, opt => opt.UseValue(true))
        .ForMember(dest => dest.ExistsOnTime, opt => opt.UseValue(false));
      // Imported users start with Selected true and ExistsOnTime false. Name is display text
      // shaped "First Last - Email".
      Mapper.CreateMap<User, Model.User>();
      Mapper.CreateMap<Model.SecurityRole, SecurityRole>();
      Mapper.CreateMap<SecurityRole, Model.SecurityRole>();
    }
  }
}
