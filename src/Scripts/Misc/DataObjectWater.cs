/*
 * Data object that adds one Guid, AddressableId, to DataObject.
 */
using System;
using UnityEngine;

namespace TalteTix
{
    public class DataObjectWater : DataObject
    {
        public Guid AddressableId { get; set; }

        public DataObjectWater()
        {

        }
    }
}
