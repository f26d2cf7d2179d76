using System;
using Microsoft.Xna.Framework.Graphics;

namespace Sasquatch.helpers.awards
{
    /// <summary>
    /// One achievement entry. Name is what gets matched against the saved achievement string, so it
    /// must stay unique and must not occur inside another name.
    /// </summary>
    public struct Awardment
    {
        /// <summary>
        /// Name of the Awardment
        /// </summary>
        public String Name;
        /// <summary>
        /// Image of the Awardment
        /// </summary>
        public Texture2D Image;
        /// <summary>
        /// Title of the awardment
        /// </summary>
        public String Title;
        /// <summary>
        /// Description of the awardment
        /// </summary>
        public String Description;
        /// <summary>
        /// Achieved?
        /// </summary>
        public bool Achieved;
        public Awardment(String name, Texture2D image, String title, String description)
        {
            this.Name = name;
            this.Image = image;
            this.Title = title;
            this.Description = description;
            // Always starts as not achieved. The awards worker sets it once the name appears in
            // the loaded or saved string.
            this.Achieved = false;
        }
       
    }


}
