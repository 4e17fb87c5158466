/*
 * Declares a project-local Clone contract whose single method returns an object.
 */
using System;

namespace DalvaVo
{
    public interface ICloneable
    {
        object Clone();
    }
}
