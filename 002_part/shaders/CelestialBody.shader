// Plain placeholder: texture times emissive plus lit colour, added.
Shader "RealisticSky/CelestialBody"
{
    Properties
    {
        _MainTex ("MainTex", 2D) = "white" {}
        _EmissiveColor ("EmissiveColor", Color) = (0,0,0,1)
        _LightDir ("LightDir", Vector) = (0,0,1,0)
        _LightColor ("LightColor", Color) = (0,0,0,1)
        _ShadingHardness ("ShadingHardness", Float) = 0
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
            sampler2D _MainTex;
            fixed4 _EmissiveColor, _LightColor;
            fixed4 frag(v2f_img i) : SV_Target { return tex2D(_MainTex, i.uv) * (_EmissiveColor + _LightColor); }
            ENDCG
        }
    }
}
