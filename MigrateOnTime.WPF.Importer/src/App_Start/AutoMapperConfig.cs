/*
 * Sets up the static AutoMapper mapper for the importer. The shared MVC mappings are registered
 * first. Mappings between the OnTimeApi models and the importer's local models are added after
 * them, so users and security roles can pass between the API and the UI.
 */
using AutoMapper;
using MigrateOnTime.WPF.Importer.Models;
using System.Linq;

namespace MigrateOnTime.WPF.Importer.App_Start
{
    public class AutoMapperConfig
    {
        public static void Start()
        {
            Mapper.Initialize(cfg => { MigrateOnTime.MVC.AutoMapperConfig.CreateMappings(cfg);

            cfg.CreateMap<OnTimeApi.Models.SecurityRole, HeaderSecurityRole>();
            cfg.CreateMap<HeaderSecurityRole, OnTimeApi.Models.SecurityRole>();

            cfg
                .CreateMap<OnTimeApi.Models.User, User>()
                .ForMember(
                    dest => dest.SecurityRoles,
                    opt =>
                    {
                        // Every role on an API user becomes a selected local role. Id.Value
                        // requires each API role Id to be non-null.
                        opt.MapFrom(
                            src => src.SecurityRoles
                                .Select(sr => new SecurityRole
                                {
                                    Id = sr.Id.Value,
                                    IsSelected = true
                                })
                                .ToList());
                    });
            cfg
                .CreateMap<User, OnTimeApi.Models.User>()
                .ForMember(
                    dest => dest.Password,
                    opt =>
                    {
                        // The outgoing password is always blank, whatever the local user holds.
                        opt.MapFrom(src => string.Empty);
                    }
                )
                .ForMember(
                    dest => dest.SecurityRoles,
                    opt =>
                    {
                        // Only roles the user left selected are sent. For example, role 3
                        // (selected) and role 7 (unselected) give one API role with Id 3.
                        opt.MapFrom(
                            src => src.SecurityRoles
                                .Where(sr => sr.IsSelected)
                                .Select(sr => new OnTimeApi.Models.SecurityRole
                                {
                                    Id = (int?)sr.Id
                                }));
                    })
                .ForMember(
                    dest => dest.IsActive,
                    opt =>
                    {
                        // Outgoing users are always marked active.
                        opt.MapFrom(src => true);
                    });
            });
        }

        public static void Stop()
        {
        }
    }
}
