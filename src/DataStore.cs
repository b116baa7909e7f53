// The type of UIManager's ds field, which nothing reads.
public class DataStore
{
}
