using System;

namespace PelteRel
{
    class UC_DevClickInfo
    {
        /// <summary>
        /// 产品名（例如 PRO-CLICK WIRELESS / PRO CLICK KIT 等）
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 产品图片完整路径
        /// </summary>
        public string ImageSource { get; set; }
        /// <summary>
        /// 产品描述
        /// </summary>
        public string Description { get; set; }
        public UC_DevClickInfo()
        {
            // Only Description starts empty rather than null; Name and ImageSource stay null until
            // assigned.
            Description = String.Empty;
        }
    }
}
