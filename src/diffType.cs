/*
 * Names kinds of difference as distinct single bits, with none as zero, so several can combine
 * through bitwise OR.
 */
namespace hGenNameSpace
{
    public enum diffType : uint
    {
        // diffs
        none = 0x0000,
        missingInAssembly = 0x0001,
        missingInDocs = 0x0002,
        elementMissing = 0x0004,
        attributeMissing = 0x0008,
        attributeValueDif = 0x0010,
        elementMismatch = 0x0020,
        elementExtra = 0x0040
    };
}
