using GALREVAN.BaseService.Entities;

namespace GALREVAN.BaseCategory.Business;

public interface IBaseCategoryService
{
    Task<IEnumerable<BaseCategoryEntity>> ListAllAsync(Guid appId, string type);
}

public class BaseCategoryService : IBaseCategoryService
{
    private readonly IConfiguration _configuration;

    public BaseCategoryService(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public Task<IEnumerable<BaseCategoryEntity>> ListAllAsync(Guid appId, string type)
    {
        // Reads BaseCategory:{appId}:{type}. A missing or unbindable section yields an empty list,
        // never null.
        return Task.FromResult<IEnumerable<BaseCategoryEntity>>(_configuration.GetSection($"BaseCategory:{appId}:{type}").Get<List<BaseCategoryEntity>>() ?? new());
    }
}
