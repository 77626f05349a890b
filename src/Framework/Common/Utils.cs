namespace GALREVAN.Framework.Common;

public static class AutoMapperUtils
{
    /// <summary>
    /// Copies same-named public properties whose target type accepts the source type. Unmatched or
    /// read-only targets keep their defaults, and references are shared, not cloned.
    /// </summary>
    public static TDestination AutoMap<TSource, TDestination>(TSource source) where TDestination : new()
    {
        var destination = new TDestination();
        foreach (var property in typeof(TSource).GetProperties())
        {
            var target = typeof(TDestination).GetProperty(property.Name);
            if (target != null && target.CanWrite && target.PropertyType.IsAssignableFrom(property.PropertyType))
            {
                target.SetValue(destination, property.GetValue(source));
            }
        }

        return destination;
    }
}

public record RequestUser(Guid ApplicationId, Guid UserId);

public static class RequestUserUtils
{
    public static RequestUser CreateRequestUser(Guid appId, Guid userId) => new(appId, userId);
}
