using System;




namespace QBTree
{
    /// <summary>
    /// 数据类型
    /// </summary>
    public enum EnumDataType
    {
        /// <summary>
        /// 整数类型
        /// </summary>
        Integer,
        /// <summary>
        /// 单精度
        /// </summary>
        Float,
        /// <summary>
        /// 长整型
        /// </summary>
        Long,
        /// <summary>
        /// 双精度
        /// </summary>
        Double,
        /// <summary>
        /// 单精度
        /// </summary>
        Single,
        /// <summary>
        /// 字符
        /// </summary>
        String,
        /// <summary>
        /// 单个字符
        /// </summary>
        Char,
        /// <summary>
        /// 指针目标类名
        /// </summary>
        Target,
        /// <summary>
        /// 函数指针
        /// </summary>
        FunName,

    };

    public interface IComInterop
    {


        /// <summary>
        /// Parse takes no arguments and returns nothing, so whatever it reads from this interface
        /// comes only through the settable properties below, and those should be assigned before
        /// calling it.
        /// </summary>
        void Parse();

        //文件路径
        string CodePath { get; set; }

        string RePath { get; set; }

        string ReStr { get; set; }
    }
}
