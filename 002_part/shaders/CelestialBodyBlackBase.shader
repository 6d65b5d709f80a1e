// Plain placeholder: black.
Shader "RealisticSky/CelestialBodyBlackBase"
{
    SubShader
    {
        Pass
        {
            ZWrite Off
            CGPROGRAM
            #pragma vertex vert_img
            #pragma fragment frag
            #include "UnityCG.cginc"
            fixed4 frag(v2f_img i) : SV_Target { return fixed4(0, 0, 0, 1); }
            ENDCG
        }
    }
}
