// Marks an object that receives touches through a TouchHandler.
public interface ITouchDelegate
{
}
