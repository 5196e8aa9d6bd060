@echo off
echo Sample program 2.0
pause
