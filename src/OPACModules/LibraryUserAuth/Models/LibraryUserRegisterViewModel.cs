/*
 * Extends the registration view model with the selectable reader groups and the chosen group,
 * encoded as 'Id|Code|Name'.
 */
using System.Collections.Generic;
using GALREVAN.BaseService.Entities;
using GALREVAN.PortalModules.UserAuth.Models.UserAuthentication;

namespace GALREVAN.OPACModules.LibraryUserAuth.Models;

public class LibraryUserRegisterViewModel : UserRegisterViewModel
{
    public List<BaseCategoryEntity> ListGroups { get; set; }
    public string GroupSelected { get; set; }
}
