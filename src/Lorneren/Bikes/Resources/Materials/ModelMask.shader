Shader "Lorneren/ModelMask" { }
