/*
 * Names six sort orders: title, date or number, each ascending or descending.
 */
namespace AlbumLibrary
{
    public enum SortType
    {
        TitleAscending,
        TitleDescending,
        DateAscending,
        DateDescending,
        NumberAscending,
        NumberDescending
    }
}
