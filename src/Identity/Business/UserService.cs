using GALREVAN.Framework.Common;
using GALREVAN.Identity.Models.UserModels;
using Microsoft.AspNetCore.Identity;

namespace GALREVAN.Identity.Business;

public interface IUserService
{
    Task<UserCreateModel> CreateAsync(Guid appId, UserCreateModel model, RequestUser requestUser);
    Task<bool> ChangePasswordAsync(Guid appId, string userName, string password, string newPassword);
}

public class UserService : IUserService
{
    /// <summary>
    /// Users are tagged by app id; list access is guarded by locking the list itself.
    /// </summary>
    private readonly List<(Guid AppId, UserCreateModel User)> _users = new();
    private readonly PasswordHasher<UserCreateModel> _passwordHasher = new();

    public Task<UserCreateModel> CreateAsync(Guid appId, UserCreateModel model, RequestUser requestUser)
    {
        // The lock spans the checks and the add, so two concurrent creates cannot both pass the
        // checks.
        lock (_users)
        {
            var users = _users.Where(x => x.AppId == appId).Select(x => x.User).ToList();
            // Phone and email clashes throw, but a username clash returns null. The checks run in
            // that order.
            if (users.Any(x => x.PhoneNumber == model.PhoneNumber))
            {
                throw new Exception("PhoneNumberUsed");
            }

            if (!string.IsNullOrEmpty(model.Email) && users.Any(x => x.Email == model.Email))
            {
                throw new Exception("EmailUsed");
            }

            if (users.Any(x => x.UserName == model.UserName))
            {
                return Task.FromResult<UserCreateModel>(null);
            }

            // Overwrites the caller's plain password with its hash; that same instance is stored
            // and returned.
            model.Password = _passwordHasher.HashPassword(model, model.Password);
            _users.Add((appId, model));
            return Task.FromResult(model);
        }
    }

    public Task<bool> ChangePasswordAsync(Guid appId, string userName, string password, string newPassword)
    {
        var user = FindActiveUser(appId, userName, password);
        if (user != null)
        {
            user.Password = _passwordHasher.HashPassword(user, newPassword);
        }

        return Task.FromResult(user != null);
    }

    public UserCreateModel FindActiveUser(Guid appId, string userName, string password)
    {
        lock (_users)
        {
            // No match yields the default tuple, whose User is null. SuccessRehashNeeded still
            // counts as a match.
            var user = _users.FirstOrDefault(x => x.AppId == appId && x.User.UserName == userName && x.User.IsActive).User;
            return user != null && _passwordHasher.VerifyHashedPassword(user, user.Password, password) != PasswordVerificationResult.Failed ? user : null;
        }
    }
}
