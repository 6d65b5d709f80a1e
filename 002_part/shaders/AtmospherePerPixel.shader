// Plain placeholder: as Atmosphere.
Shader "RealisticSky/AtmospherePerPixel"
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
        UsePass "RealisticSky/Atmosphere/PLAIN"
    }
}
