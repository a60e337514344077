/*
 * Lists the four kinds of filter value: string, 32-bit integer, double and money, numbered 0 to 3
 * in that order.
 */
namespace Teltevex.KioskLibrary.Data
{
    public enum FilterTypes { FilterString, FilterInt32, FilterDouble, FilterMoney };
}
