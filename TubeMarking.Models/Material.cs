namespace TubeMarking.Models
{
    /// <summary>
    /// 标签介质。只有 Standard_* 与 FastDry_9x120 是不同的值，其余名称是它们的另外写法。
    /// </summary>
    public enum Material
    {
        Standard_200x1,
        Standard_200x2,
        Standard_200x4,
        Standard_200x6,
        Standard_200x8,
        Standard_300x2,
        Standard_300x4,
        Standard_300x6,
        Standard_300x8,
        Standard_400x4,
        Standard_100x6,
        Standard_100x9,
        Standard_100x12,
        FastDry_9x120,

        合格证标签纸_W38x20_H10 = Standard_200x2,
        合格证标签纸38_90_H10 = Standard_200x8,
        通用纸38_H110 = Standard_300x8,
        不干胶标签纸_A4 = Standard_200x1,
        不干胶标签纸75_12_H10 = Standard_200x4,
        不干胶标签纸_95_30_A250 = Standard_200x6,
        不干胶标签纸_100x400_H150 = Standard_300x2,
        不干胶标签纸_H80 = Standard_300x4,
        通用纸_W74x200_H80 = Standard_300x6,
        通用纸75x300_H75 = Standard_400x4,
        通用纸_100x400_H150 = Standard_100x6,
        通用纸_W38x20_H10 = Standard_100x9,
        合格证标签纸75_12_H10 = Standard_100x12,

        Normal3_8 = 合格证标签纸_W38x20_H10,
        Half3_8 = 合格证标签纸38_90_H10,
        Normal1_4 = 通用纸38_H110,
        WT3_8 = 通用纸_100x400_H150,
        WT1_2 = 合格证标签纸75_12_H10,
        WTP900 = 通用纸_W38x20_H10,
        Label120B = 不干胶标签纸_A4,
        Label120H = 不干胶标签纸_95_30_A250,
        Label120 = 不干胶标签纸75_12_H10,
        LabelRecyle = 不干胶标签纸_100x400_H150,
        LabelMag = 不干胶标签纸_H80
    }
}
