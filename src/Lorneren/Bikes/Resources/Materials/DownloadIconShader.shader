Shader "Lorneren/DownloadIconShader" { }
