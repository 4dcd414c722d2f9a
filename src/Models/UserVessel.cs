using System;

namespace SymeVex.Models
{
    /// <summary>
    /// Carries only its Id; User.UserVessels holds instances of it.
    /// </summary>
    public class UserVessel
    {

        //Note: Set new fields as nullable if they should be allowed to be null.  Do not set as nullable if it should not be allowed to be null
        public Guid Id { get; set; }


    }
}
