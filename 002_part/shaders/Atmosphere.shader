// Plain placeholder: light colour times scattering, added.
Shader "RealisticSky/Atmosphere"
{
    Properties
    {
        _LightDir ("LightDir", Vector) = (0,0,1,0)
        _LightColor ("LightColor", Color) = (0,0,0,1)
        _InvWaveLength ("InvWaveLength", Vector) = (0,0,0,0)
        _OuterRadius ("OuterRadius", Float) = 0
        _InnerRadius ("InnerRadius", Float) = 0
        _SeaLevel ("SeaLevel", Float) = 0
        _AvgDHeight ("AvgDHeight", Float) = 0
        _Foggyness ("Foggyness", Float) = 0
        _KrELight ("KrELight", Float) = 0
        _KmELight ("KmELight", Float) = 0
        _Kr4PI ("Kr4PI", Float) = 0
        _Km4PI ("Km4PI", Float) = 0
    }
    SubShader
    {
        Pass
        {
            Name "PLAIN"
            Cull Off ZWrite Off Blend One One
            CGPROGRAM
            #pragma vertex vert_img
            #pragma fragment frag
            #include "UnityCG.cginc"
            fixed4 _LightColor;
            float _KrELight, _KmELight;
            fixed4 frag(v2f_img i) : SV_Target { return _LightColor * (_KrELight + _KmELight); }
            ENDCG
        }
    }
}
