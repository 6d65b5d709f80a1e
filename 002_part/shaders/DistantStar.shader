// Plain placeholder: colour times intensity, added.
Shader "RealisticSky/DistantStar"
{
    Properties
    {
        _LightColor ("LightColor", Color) = (0,0,0,1)
        _Intensity ("Intensity", Float) = 0
    }
    SubShader
    {
        Pass
        {
            ZWrite Off Blend One One
            CGPROGRAM
            #pragma vertex vert_img
            #pragma fragment frag
            #include "UnityCG.cginc"
            fixed4 _LightColor;
            float _Intensity;
            fixed4 frag(v2f_img i) : SV_Target { return _LightColor * _Intensity; }
            ENDCG
        }
    }
}
