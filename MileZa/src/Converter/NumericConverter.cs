/*
 * Declares NumericConverter, an internal class with no members and no base interface.
 */
using System;

namespace MileZa.Converter
{
    class NumericConverter
    {
    }
}
