/*
 * Scene object data that adds only an AddressableId Guid.
 */
using System;

namespace TalteTix
{
    public class DataObjectGroup : DataObject
    {
        public Guid AddressableId { get; set; }

        public DataObjectGroup() : base()
        {

        }
    }
}
