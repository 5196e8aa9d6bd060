@echo off
echo Sample program 1.0
pause
